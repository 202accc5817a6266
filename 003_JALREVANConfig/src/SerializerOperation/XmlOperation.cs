/*
 * Saves and loads objects of T as XML files through XmlSerializer. The new() constraint gives T
 * the public parameterless constructor that XmlSerializer needs. Saving creates the parent folder
 * when needed and overwrites any existing file; loading returns null when the file is missing.
 * Element names come from the Xml attributes on T.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace JALREVAN.Config.SerializerOperation
{
    public class XmlOperation<T> : ISerializerOperation<T> where T : class, new()
    {
        /// <summary>
        /// 将对象序列化到文件中
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="model"></param>
        public void InitToDocument(string filePath, T model)
        {
            //确保路径存在
            if (!string.IsNullOrEmpty(Path.GetDirectoryName(filePath)) && !Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }

            // FileMode.Create truncates an existing file, so a shorter document leaves no old
            // trailing bytes. FileShare.ReadWrite lets other handles open the file while it is
            // written.
            using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                // With no encoding argument, StreamWriter writes UTF-8 without a byte-order mark.
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(sw, model);
                }
            }
        }

        /// <summary>
        /// 从文件中获取序列化的获得对象
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public T LoadDocumentToObject(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            using (StreamReader reader = new StreamReader(filePath))
            {
                using (XmlReader xmlReader = XmlReader.Create(reader))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    // Malformed XML, or a root element that does not match T, makes Deserialize
                    // throw InvalidOperationException, which is not caught here.
                    return (T)serializer.Deserialize(xmlReader);
                }
            }
        }
    }
}
