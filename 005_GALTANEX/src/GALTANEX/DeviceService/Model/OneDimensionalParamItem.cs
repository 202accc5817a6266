using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using DeviceTemplates;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// 一维数组
    /// </summary>
    [Serializable]
    public class OneDimensionalParamItem : ParamBase
    {
        /// <summary>
        /// 最大行数
        /// </summary>
        public int MaxCount { get; set; }

        /// <summary>
        /// 最小行数
        /// </summary>
        public int MinCount { get; set; }

        /// <summary>
        /// 一维数组项
        /// </summary>
        [XmlArrayItem(Type = typeof(RowParam), ElementName = "RowParam")]
        public List<RowParam> RowParams { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        public OneDimensionalParamItem()
        {
            // Starts non-null so rows can be added without a check; XML deserialization may still
            // replace it, hence the null checks below.
            RowParams = new List<RowParam>();
        }

        /// <summary>
        /// 读参数值
        /// </summary>
        /// <param name="sn"></param>
        public override bool ReadParamData(string sn)
        {
            if (RowParams == null || RowParams.Count == 0)
            {
                return true;
            }

            // Every row is read; the result is false if any row fails.
            bool result = true;
            for (int i = 0; i < RowParams.Count; i++)
            {
                if (!RowParams[i].ReadParamData(sn)) result = false;
            }

            return result;
        }

        /// <summary>
        /// Each row item reads through its own command code, so the given code is not used.
        /// </summary>
        public override bool ReadParamData(string sn, int opcode)
        {
            return ReadParamData(sn);
        }

        /// <summary>
        /// 写参数值
        /// </summary>
        /// <param name="sn"></param>
        public override bool WriteParamData(string sn)
        {
            if (RowParams == null || RowParams.Count == 0)
            {
                return true;
            }
            // As with reading, every row is written; the result is false if any row fails.
            bool result = true;
            for (int i = 0; i < RowParams.Count; i++)
            {
                if (!RowParams[i].WriteParamData(sn)) result = false;
            }
            return result;
        }

        /// <summary>
        /// Each row item writes through its own command code, so the given code is not used.
        /// </summary>
        public override bool WriteParamData(string sn, int opcode)
        {
            return WriteParamData(sn);
        }

        /// <summary>
        /// 界面语言配置，在加载参数文件之后执行，传入语言标识。
        /// </summary>
        /// <param name="languageFlag">语言标识，1为中文，其他为英文</param>
        public override void Translate(int languageFlag)
        {
            // Flag 1 picks the Chinese name; any other value, including 0, picks the English one.
            ParamName = languageFlag == 1 ? ParamNameCN : ParamNameEN;
            if (RowParams == null || RowParams.Count == 0)
            {
                return;
            }
            for (int i = 0; i < RowParams.Count; i++)
            {
                RowParams[i].Translate(languageFlag);
            }
        }

        /// <summary>
        /// 界面语言配置，在加载参数文件之后执行，传入语言标识。
        /// </summary>
        /// <param name="language">语言标识</param>
        public override void Translate(string language)
        {
            ParamName = TemplateManager.GetInstance().GetParamName(ParamId, language);
            // A blank or missing template name falls back to the English name.
            if (string.IsNullOrWhiteSpace(ParamName))
            {
                ParamName = ParamNameEN;
            }

            if (RowParams == null || RowParams.Count == 0)
            {
                return;
            }
            for (int i = 0; i < RowParams.Count; i++)
            {
                RowParams[i].Translate(language);
            }

        }

        /// <summary>
        /// Returns only the rows that exist on both sides and differ, or null when there is nothing
        /// to report or the other side has no rows to match.
        /// </summary>
        public override ParamBase Differences(ParamBase leftParam)
        {
            if (RowParams == null || RowParams.Count == 0) return null;

            // A direct cast, so a non-null argument of another ParamBase type throws
            // InvalidCastException rather than giving null.
            OneDimensionalParamItem dLeftParam = (OneDimensionalParamItem) leftParam;
            if (dLeftParam == null) return null;

            OneDimensionalParamItem differencesParam = new OneDimensionalParamItem
            {
                ParamId = ParamId,
                RowParams = new List<RowParam>(),
                ParamType = ParamType.OneDimensionalParam
            };

            for (int i = 0; i < RowParams.Count; i++)
            {
                //找到相同配置项,但内容可能不同
                RowParam l = dLeftParam.RowParams.Find(t => t.RowNo == RowParams[i].RowNo);
                // Rows present only on this side are skipped, so new rows never appear in the
                // result.
                if (l == null) continue;

                //求此行的差集
                RowParam diffRowParam = RowParams[i].Differences(l);
                if (diffRowParam != null) differencesParam.RowParams.Add(diffRowParam);
            }

            if (differencesParam.RowParams.Count() > 0) return differencesParam;

            return null;
        }
    }
}
