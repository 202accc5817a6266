/*
 * Serializes objects of T to Json files in two forms and reads both forms back. One form is plain
 * UTF-8 text; in the other, the Json text is passed through Encrypt.Encode and written as raw
 * bytes. The writers create the target folder when needed and delete any existing file before
 * writing. GetJsonResult serializes with TypeNameHandling.Auto while every loader uses None, so
 * type names stored in a file are not used to choose types on load. A missing file or blank
 * content makes a loader return null.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using DotNet.Security;

namespace JALREVAN.Config.SerializerOperation
{
    public class JsonOperation<T> : ISerializerOperation<T> where T : class
    {
        /// <summary>
        /// 初始化保存文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="value"></param>
        public void InitToDocument(string filePath, T value)
        {
            //确保路径存在
            if (!string.IsNullOrEmpty(Path.GetDirectoryName(filePath)) && !Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                // The empty check covers a bare file name such as "a.json", whose directory part
                // is empty; passing that to CreateDirectory would throw.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }

            //如果存在文件则删除
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }

            // Encoding.UTF8 writes a byte-order mark, which the UTF8 StreamReader in
            // LoadDocumentToObject skips when reading back.
            using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                //序列化对象
                string content = this.GetJsonResult(value);
                writer.Write(content);
            }
        }

        /// <summary>
        /// 初始化保存成二进制文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="value"></param>
        public void InitToBinaryDocument(string filePath, T value)
        {
            //确保路径存在
            if (!string.IsNullOrEmpty(Path.GetDirectoryName(filePath)) && !Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }

            //如果存在文件则删除
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }

            using (FileStream fileStream = System.IO.File.Open(filePath, System.IO.FileMode.Create))
            {
                // Only Write(byte[]) is used, which writes the bytes with no length prefix. The
                // file therefore holds exactly the UTF-8 bytes of the encoded text, and the loader
                // can read its full length back.
                using (BinaryWriter bw = new BinaryWriter(fileStream, Encoding.UTF8))
                {
                    string jsonValue = this.GetJsonResult(value);
                    // The order is Json, then Encrypt.Encode, then UTF-8 bytes.
                    // LoadBinaryDocumentToObject reverses it: bytes, UTF-8 string, Encrypt.Decode,
                    // Json.
                    jsonValue = Encrypt.Encode(jsonValue);
                    byte[] writeValue = System.Text.Encoding.UTF8.GetBytes(jsonValue);
                    bw.Write(writeValue);
                }
            }
        }

        /// <summary>
        /// 加载二进制文件成对象
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public T LoadBinaryDocumentToObject(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
            {
                return null;
            }

            string jsonString = string.Empty;
            using (FileStream fileStream = System.IO.File.Open(filePath, System.IO.FileMode.Open))
            {
                using (BinaryReader br = new BinaryReader(fileStream, Encoding.UTF8))
                {
                    // Reads the whole file in one call. The cast to int assumes the file length
                    // fits in an int.
                    byte[] readValue = br.ReadBytes((int)fileStream.Length);
                    jsonString = System.Text.Encoding.UTF8.GetString(readValue);
                    jsonString = Encrypt.Decode(jsonString);
                }
            }

            // Blank decoded text is treated like a missing file, so callers get null in both
            // cases.
            if (string.IsNullOrWhiteSpace(jsonString))
            {
                return null;
            }

            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.TypeNameHandling = TypeNameHandling.None;

            return JsonConvert.DeserializeObject<T>(jsonString, setting);
        }

        /// <summary>
        /// 以Json格式读取文件内容
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public T LoadDocumentToObject(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
            {
                return null;
            }

            string jsonString = string.Empty;
            using (StreamReader reader = new StreamReader(filePath, Encoding.UTF8))
            {
                jsonString = reader.ReadToEnd();
            }

            if (string.IsNullOrWhiteSpace(jsonString))
            {
                return null;
            }

            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.TypeNameHandling = TypeNameHandling.None;

            return JsonConvert.DeserializeObject<T>(jsonString, setting);
        }

        /// <summary>
        /// 加载Json序列化的字符串内容
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public T LoadJsonContentToObject(string content)
        {
            // Uses the same parsing and settings as the file loaders, but on text already in
            // memory.
            if (string.IsNullOrWhiteSpace(content))
            {
                return null;
            }

            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.TypeNameHandling = TypeNameHandling.None;

            return JsonConvert.DeserializeObject<T>(content, setting);
        }

        /// <summary>
        /// 获得Json格式的结果
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string GetJsonResult(T value)
        {
            // A null value throws ArgumentNullException. Both writers call this method, so saving
            // null does not produce a Json document.
            if (value == null)
            {
                throw new System.ArgumentNullException("value is null!");
            }

            JsonSerializerSettings setting = new JsonSerializerSettings();
            // Auto adds a $type entry only where an object's runtime type differs from its
            // declared type. Indented produces multi-line output.
            setting.TypeNameHandling = TypeNameHandling.Auto;

            return JsonConvert.SerializeObject(value, Formatting.Indented, setting);
        }


        /// <summary>
        /// 构造方法
        /// </summary>
        public JsonOperation()
        {
        }
    }

    /// <summary>
    /// 对象类型转换
    /// </summary>
    public class UBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// 转换方法
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The assemblyName argument is not used; typeName is looked up only in the assembly
            // holding this code, and Assembly.GetType returns null for a name it cannot find.
            System.Reflection.Assembly thisAssbemy = System.Reflection.Assembly.GetExecutingAssembly();
            return thisAssbemy.GetType(typeName);
        }
    }
}
