/*
 * Saves an object of T to a file as indented JSON passed through Encrypt.Encode, and loads it back
 * by reading all bytes, decoding UTF-8, applying Encrypt.Decode and deserializing. Writing uses
 * TypeNameHandling.Auto and reading uses TypeNameHandling.None. The static members do the same
 * JSON conversions on strings, without files or the Encrypt step.
 */
using System;
using System.IO;
using System.Text;
using DotNet.Security;
using Newtonsoft.Json;
using IO = System.IO;
namespace GALTANEX.DeviceService.Extensions.SerializerOperation
{
    public class JsonOperation<T> : ISerializerOperation<T> where T : class, new()
    {
        #region [ Public ]

        public void InitToDocument(string filePath, T model)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // FileMode.Create truncates an existing file, so earlier content is replaced, not
            // appended.
            using (var saveFileStream = File.Open(filePath, FileMode.Create))
            {
                using (BinaryWriter bw = new BinaryWriter(saveFileStream, Encoding.UTF8))
                {
                    var txts = GetJsonResult(model);
                    txts = Encrypt.Encode(txts);
                    var byteData = Encoding.UTF8.GetBytes(txts);
                    // Write(byte[]) writes the raw bytes with no length prefix, so the loader can
                    // treat the whole file length as the payload.
                    bw.Write(byteData);
                }
            }
        }

        public T LoadDocumentToObject(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            var txt = string.Empty;
            using (var readFileStream = IO.File.Open(filePath, FileMode.Open))
            {
                using (BinaryReader br = new BinaryReader(readFileStream, Encoding.UTF8))
                {
                    // Reads the entire file in one call, with the stream length cast to int.
                    var byteData = br.ReadBytes((int)readFileStream.Length);
                    txt = Encoding.UTF8.GetString(byteData);
                    txt = Encrypt.Decode(txt);
                }
            }
            // Decoded text that is empty or whitespace yields null rather than a new T.
            if (string.IsNullOrWhiteSpace(txt))
            {
                return null;
            }
            JsonSerializerSettings reader = new JsonSerializerSettings();
            reader.TypeNameHandling = TypeNameHandling.None;
            return (T)Newtonsoft.Json.JsonConvert.DeserializeObject<T>(txt, reader);
        }
        #endregion

        /// <summary>
        /// Returns null for null, empty or whitespace content. The text is deserialized as given,
        /// with no Encrypt.Decode step.
        /// </summary>
        public static T LoadJsonContentToObject(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return null;
            }

            JsonSerializerSettings reader = new JsonSerializerSettings();
            reader.TypeNameHandling = TypeNameHandling.None;
            return (T)Newtonsoft.Json.JsonConvert.DeserializeObject<T>(content, reader);
        }

        private string GetJsonResult(T value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.TypeNameHandling = TypeNameHandling.Auto;
            return Newtonsoft.Json.JsonConvert.SerializeObject(value, Formatting.Indented, settings);
        }

        /// <summary>
        /// A static counterpart of GetJsonResult with the same settings, so callers need no
        /// instance.
        /// </summary>
        public static string GetJsonResult2(T value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value is null!");
            }

            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.TypeNameHandling = TypeNameHandling.Auto;
            return Newtonsoft.Json.JsonConvert.SerializeObject(value, Formatting.Indented, settings);
        }
    }
}
