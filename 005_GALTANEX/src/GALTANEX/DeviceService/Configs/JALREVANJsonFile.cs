/*
 * Declares serializable models of parameter definitions for one model number, plus a registry of
 * ResourceDictionary objects keyed by culture name. The models nest as ModelNumberParamsModel to
 * RowParamData to RowModel to RowParamModel, and BasicParam holds two ParamRangeModel lists.
 * Constructors give new instances empty lists, so Add works at once. ResourceDictionarys reads the
 * LanguageID entry of each dictionary it is given as an LCID string, turns it into a culture name
 * and keeps the first dictionary for each culture.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALTANEX.DeviceService.Configs
{
    /// <summary>
    /// This type has no constructor, so its two lists stay null until assigned, unlike the nested
    /// types below.
    /// </summary>
    [Serializable]
    public class ModelNumberParamsModel
    {
        public string ModelNumber { get; set; }
        public List<BasicParam> BasicParamDatas { get; set; }
        public List<RowParamData> RowParamDatas { get; set; }
    }

    [Serializable]
    public class RowParamData
    {
        /// <summary>
        /// Rows starts empty, so a new block can take rows without a null check.
        /// </summary>
        public RowParamData()
        {
            Rows = new List<RowModel>();
        }
        //
        // 摘要:
        //     当前块行数最大值 
        public int MaxCount { get; set; }
        //
        // 摘要:
        //     块ID
        public int BlockID { get; set; }
        public string AliasEn { get; set; }
        public string AliasCn { get; set; }
        //
        // 摘要:
        //     详情行容器
        public List<RowModel> Rows { get; set; }
    }

    [Serializable]
    public class BasicParam
    {
        /// <summary>
        /// Both range lists start empty, so ranges can be added at once.
        /// </summary>
        public BasicParam()
        {
            RangeEns = new List<ParamRangeModel>();
            RangeCns = new List<ParamRangeModel>();
        }
        //
        // 摘要:
        //     参数ID
        public int Id { get; set; }
        //
        // 摘要:
        //     名称En
        public string AliasEn { get; set; }
        //
        // 摘要:
        //     名称Cn
        public string AliasCn { get; set; }
        //
        // 摘要:
        //     字节长度
        public int Len { get; set; }
        //
        // 摘要:
        //     参数范围En
        public List<ParamRangeModel> RangeEns { get; set; }
        //
        // 摘要:
        //     参数范围Cn
        public List<ParamRangeModel> RangeCns { get; set; }
        //
        // 摘要:
        //     参数类型(//0：整型，1：字符，2：时间，2：枚举，3：浮点型)
        public int ParamType { get; set; }
        //
        // 摘要:
        //     参数是否已删除 1:已删除;0:未删除
        public int DeleteFlag { get; set; }
        //
        // 摘要:
        //     参数默认值En
        public string DefaultValueEn { get; set; }
        //
        // 摘要:
        //     参数默认值Cn
        public string DefaultValueCn { get; set; }
        //
        // 摘要:
        //     是否可见 1:显示;0:不显示
        public int Visible { get; set; }
        //
        // 摘要:
        //     单位英文
        public string ParamUnit { get; set; }
        //
        // 摘要:
        //     单位中文
        public string ParamUnitCn { get; set; }
        //
        // 摘要:
        //     数据单位类型(0：自然单位，1：时间单位，2：日期单位，3：体积单位，4：质量单位，5：温度单位，6：压力单位，7：流量单位，8：长度单位)
        public int DataUnitType { get; set; }
        //
        // 摘要:
        //     index(原始数据库)
        public int Index { get; set; }
        //
        // 摘要:
        //     index(用于UI界面显示顺序)
        public int UIindex { get; set; }
    }

    [Serializable]
    public class RowModel
    {
        /// <summary>
        /// ColumnParams starts empty for the same reason.
        /// </summary>
        public RowModel()
        {
            ColumnParams = new List<RowParamModel>();
        }
        //
        // 摘要:
        //     当前行行号
        public int RowIndex { get; set; }
        //
        // 摘要:
        //     列参数集合
        public List<RowParamModel> ColumnParams { get; set; }
    }

    [Serializable]
    public class RowParamModel
    {
        //
        // 摘要:
        //     参数ID
        public int Id { get; set; }
        //
        // 摘要:
        //     中文名称
        public string Name_cn { get; set; }
        //
        // 摘要:
        //     英文名称
        public string Name_en { get; set; }
        //
        // 摘要:
        //     值
        public string Value { get; set; }
        //
        // 摘要:
        //     字节长度
        public int Len { get; set; }
    }

    [Serializable]
    public class ParamRangeModel
    {
        //
        // 摘要:
        //     参数范围值
        public string RangeValue { get; set; }
        //
        // 摘要:
        //     版本
        public int DifVersion { get; set; }
    }

    /// <summary>
    /// Maps culture names to dictionaries. The map is created lazily on the first Add, so before
    /// that Contains returns false and GetValue returns null.
    /// </summary>
    public class ResourceDictionarys
    {
        private Dictionary<string, ResourceDictionary> _resourceDictionarys;

        /// <summary>
        /// Skips a dictionary that has no LanguageID entry or whose LCID matches no culture. For a
        /// culture already present, the first dictionary added is kept and later ones are ignored.
        /// </summary>
        public void Add(ResourceDictionary languageResourceDictionary)
        {
            if (_resourceDictionarys == null)
                _resourceDictionarys = new Dictionary<string, ResourceDictionary>();

            var languageIdKey = "LanguageID";
            if (languageResourceDictionary.Contains(languageIdKey))
            {
                // The LCID text comes from the name of the LanguageID entry. A null entry gives
                // "", which matches no LCID, so GetCultureName returns empty and the dictionary is
                // skipped.
                var lcidString = languageResourceDictionary.GetValue(languageIdKey) == null ? "" : languageResourceDictionary.GetValue(languageIdKey).name;
                var languageCode = GetCultureName(lcidString);
                if (string.IsNullOrWhiteSpace(languageCode))
                    return;
                if (!_resourceDictionarys.ContainsKey(languageCode))
                    _resourceDictionarys.Add(languageCode, languageResourceDictionary);
            }
        }

        /// <summary>
        /// Scans every known culture on each call and returns the first whose LCID, written in
        /// decimal, equals the input exactly. For example, "1033" gives "en-US", while "01033" or "
        /// 1033" match nothing. When several cultures share one LCID, the first in enumeration
        /// order wins.
        /// </summary>
        private static string GetCultureName(string lcidString)
        {
            var Cultures = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures);
            foreach (var item in Cultures)
            {
                if (string.Compare(item.LCID.ToString(), lcidString) == 0)
                    return item.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// The key is a culture name such as "en-US", not the LCID text. An unknown key returns
        /// null.
        /// </summary>
        public ResourceDictionary GetValue(string key)
        {
            if (Contains(key))
                return _resourceDictionarys[key];
            return null;
        }

        public bool Contains(string key)
        {
            return _resourceDictionarys != null && _resourceDictionarys.ContainsKey(key);
        }
    }

}
