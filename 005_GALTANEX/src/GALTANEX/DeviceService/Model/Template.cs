/*
 * Template holds a model's name, number, configuration version, language name and a
 * ParamCollection. It offers a deep clone, translation of every parameter by a numeric flag or a
 * language name, and a short model-type code cut from the model number. CheckDifferences builds a
 * template holding only the parameters whose values differ from another template's.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using log4net;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 保存配置數據的模板類
    /// </summary>
    [Serializable]
    public class Template:ICloneable
    {
        /// <summary>
        /// 模板機型名稱
        /// </summary>
        public string ModelName { get; set; }
        /// <summary>
        /// 模板機型號碼
        /// </summary>
        public string ModelNumber { get; set; }
        /// <summary>
        /// 模板的配置版本
        /// </summary>
        public string ConfigurationVersion { get; set; }
        /// <summary>
        /// 模板的參數集合
        /// </summary>
        public ParamCollection Params { get; set; }
        /// <summary>
        /// 當前的語言名稱
        /// </summary>
        public string LanguageName { get; set; }

        /// <summary>
        /// 創建一個模板類的實例
        /// </summary>
        public Template()
        {
            // Never null after construction, so CheckDifferences can add to diff.Params without a
            // check.
            Params = new ParamCollection();
        }

        #region ICloneable Members

        /// <summary>
        /// 克隆模板的實例
        /// </summary>
        /// <returns>返回克隆后的實例對象</returns>
        public object Clone()
        {
            // Serializing and deserializing the whole object graph gives a deep copy, but it
            // throws SerializationException if any reachable object is not serializable.
            MemoryStream stream = new MemoryStream();
            BinaryFormatter binFormatter = new BinaryFormatter();
            binFormatter.Serialize(stream, this);
            stream.Seek(0, SeekOrigin.Begin);
            object obj = binFormatter.Deserialize(stream);
            stream.Close();
            return obj;
        }

        #endregion
        #region
        /// <summary>
        /// 翻譯模板的參數
        /// </summary>
        /// <param name="languageFlag">0：英語，5/6：中文，其它待定</param>
        public void Traslate(int languageFlag)
        {
            // With no parameters there is nothing to translate, and the method returns without
            // effect.
            if (this.Params == null || this.Params.Count == 0)
            {
                return;
            }
            this.Params.ForEach(o =>
            {
                o.Translate(languageFlag);
            });
        }
        public void Traslate(string language)
        {
            if (this.Params == null || this.Params.Count == 0)
            {
                return;
            }
            // Same loop as the numeric overload, but each parameter's Translate receives the
            // language name.
            this.Params.ForEach(o =>
            {
                o.Translate(language);
            });
        }

        /// <summary>
        /// 獲取機型類別
        /// </summary>
        /// <returns>返回機型類別</returns>
        public string GetModeType()
        {
            // Only a model number of exactly 50 characters is read; any other length yields an
            // empty string.
            if (string.IsNullOrEmpty(this.ModelNumber) || this.ModelNumber.Length != 50)
            {
                return string.Empty;
            }
            // Takes the characters at zero-based indexes 9, 42 and 44; for example, 'A', 'B' and
            // 'C' there give "ABC".
            string mode_n = this.ModelNumber.Substring(9, 1);
            string diversityType = this.ModelNumber.Substring(42, 1);
            string identificationType = this.ModelNumber.Substring(44, 1);
            string modelType = string.Format("{0}{1}{2}", mode_n, diversityType, identificationType);
            return modelType;
        }
        
        #endregion

        /// <summary>
        /// 比較左邊的模板和右邊的模板并返回兩個模板的差異模板
        /// </summary>
        /// <param name="left">左模板</param>
        /// <returns>返回兩個模板的差異模板</returns>
        public Template CheckDifferences(Template left)
        {
            // Returns null, not an empty Template, when this template has no parameters; left and
            // its Params must be non-null.
            if (this.Params == null || this.Params.Count == 0)
            {
                return null;
            }
            Template diff = new Template();
            this.Params.ForEach(p =>
            {
                // Parameters are paired by ParamId; those present in only one of the two templates
                // are left out of the result.
                ParamBase leftParam = left.Params.Find(c => c.ParamId == p.ParamId);
                if (leftParam != null)
                {
                    // A null result from Differences is skipped, so diff contains only the pairs
                    // that produced a difference.
                    ParamBase dp = p.Differences(leftParam);
                    if (dp != null)
                    {
                        diff.Params.Add(dp);
                    }
                }
            });
            // Only Params is filled; ModelName, ModelNumber and the other fields of diff stay
            // null.
            return diff;
        }
    }
}
