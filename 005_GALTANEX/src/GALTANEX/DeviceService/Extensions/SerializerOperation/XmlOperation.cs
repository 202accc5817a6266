/*
 * Saves objects of type T to files as XML with XmlSerializer and loads them back, optionally
 * passing the bytes through AESHelper encryption. UseAesEncript sends InitToDocument and
 * LoadDocumentToObject to their encrypted forms, so a file must be read with the same setting it
 * was written with. Both write paths create a missing parent directory and replace any existing
 * file, and both apply Namespaces when it is set.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace GALTANEX.DeviceService.Extensions.SerializerOperation
{
    /// <summary>
    /// The class and new() constraints give T a public parameterless constructor, which
    /// XmlSerializer needs to create the object it returns on load.
    /// </summary>
    public class XmlOperation<T> : ISerializerOperation<T> where T : class,new()
    {
        #region [properties]

        /// <summary>
        /// When this is null, output carries the serializer's default namespace declarations.
        /// </summary>
        private XmlSerializerNamespaces namespaces;

        public XmlSerializerNamespaces Namespaces
        {
            get { return this.namespaces; }
            set { this.namespaces = value; }
        }

        /// <summary>
        /// This defaults to false, so plain XML is used unless the flag is set before a call.
        /// </summary>
        private bool useAesEncript;
        public bool UseAesEncript
        {
            get
            {
                return this.useAesEncript;
            }
            set
            {
                this.useAesEncript = value;
            }
        }

        #endregion


        public void InitToDocument(string filePath,T model)
        {
            if (useAesEncript)
            {
                this.InitToDocumentWithEncript(filePath, model);
            }
            else
            {
                if (string.IsNullOrEmpty(filePath)) { throw new ArgumentNullException("filePath"); }
                if (model == null) { throw new ArgumentNullException("model"); }

                // Path.GetDirectoryName gives an empty string for a bare file name, so no
                // directory is created and the file is written to the current directory.
                if (!string.IsNullOrEmpty(Path.GetDirectoryName(filePath)) && !Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                }

                // FileMode.Create truncates an existing file, so a shorter document leaves no old
                // bytes after its end.
                using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    // Disposing the writer flushes the buffered XML before the file stream closes.
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

                        if (this.Namespaces != null)
                        {
                            xmlSerializer.Serialize(sw, model, this.Namespaces);
                        }
                        else
                        {
                            xmlSerializer.Serialize(sw, model);
                        }
                    }
                }
            }
        }

        public T LoadDocumentToObject(string filePath)
        {
            if (useAesEncript)
            {
               return this.LoadDocumentToObjectWithEncript(filePath);
            }
            else
            {
                if (string.IsNullOrEmpty(filePath)) { throw new ArgumentNullException("filePath"); }

                // This throws if the file is missing. FileShare.Read lets other readers open the
                // file at the same time but keeps writers out.
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

                    // Malformed XML or a root element that does not match T makes Deserialize
                    // throw InvalidOperationException.
                    T tree = (T)xmlSerializer.Deserialize(fs);

                    return tree;
                }
            }
        }

        /// <summary>
        /// 将数据已Aes加密方式存在文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="model"></param>
        public void InitToDocumentWithEncript(string filePath, T model)
        {
            if (string.IsNullOrEmpty(filePath)) { throw new ArgumentNullException("filePath"); }
            if (model == null) { throw new ArgumentNullException("model"); }

            if (!string.IsNullOrEmpty(Path.GetDirectoryName(filePath)) && !Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }

            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                // The XML is built in memory first because AESEncrypt takes a whole byte array
                // rather than a stream.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

                    if (this.Namespaces != null)
                    {
                        xmlSerializer.Serialize(memoryStream, model, this.Namespaces);
                    }
                    else
                    {
                        xmlSerializer.Serialize(memoryStream, model);
                    }

                    byte[] srcData = memoryStream.ToArray();

                    byte[] encryptData = AESHelper.AESEncrypt(srcData);

                    // The file holds only the encrypted bytes with no header, so the reader has to
                    // decrypt the entire file.
                    fs.Write(encryptData, 0, encryptData.Length);
                }
            }
        }

        /// <summary>
        /// 将已Aes加密存在文件中数据解密并反序列化成Object 
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public T LoadDocumentToObjectWithEncript(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) { throw new ArgumentNullException("filePath"); }

            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The buffer is sized from the file length so the whole encrypted content is read
                // in one call.
                byte[] encryptData = new byte[fs.Length];

                fs.Read(encryptData, 0, (int)fs.Length);

                byte[] decryptData = AESHelper.AESDecrypt(encryptData);
                using (MemoryStream memoryStream=new MemoryStream())
                {
                    memoryStream.Write(decryptData, 0, decryptData.Length);
                    // Rewinding is needed because the stream sits at its end after Write; without
                    // it, Deserialize would find no data.
                    memoryStream.Position = 0;

                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

                    T tree = (T)xmlSerializer.Deserialize(memoryStream);

                    return tree;

                }
            }
        }
    }
}
