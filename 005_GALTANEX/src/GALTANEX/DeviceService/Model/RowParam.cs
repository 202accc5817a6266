/*
 * Groups the parameter items of one numbered row and forwards reads, writes and translation to
 * each item in list order. Reads and writes continue past a failing item, so every item gets its
 * call, and the row reports false if any item failed. Differences compares this row with another
 * by ParamId. Once any matching item differs, it returns a new row holding all of this row's items
 * that have a counterpart, not only the changed ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace GALTANEX.DeviceService.Model
{
    [Serializable]
    public class RowParam
    {
        /// <summary>
        /// 行号
        /// </summary>
        [XmlElement]
        public int RowNo { get; set; }

        /// <summary>
        /// 行参数项
        /// </summary>
        public List<RowParamItem> RowParamItem { get; set; }

        public RowParam()
        {
            // Created here so items can be added at once; an empty row reads and writes as
            // success.
            RowParamItem = new List<RowParamItem>();
        }

        /// <summary>
        /// 添加参数项
        /// </summary>
        /// <param name="paramItem"></param>
        public void AddParamItem(RowParamItem paramItem)
        {
            RowParamItem.Add(paramItem);
        }

        /// <summary>
        /// 移除参数项
        /// </summary>
        /// <param name="paramId"></param>
        public void RemoveParamItem(int paramId)
        {
            // Only the first item with this ParamId is removed, and an id that is not present is
            // ignored.
            var param = RowParamItem.FirstOrDefault(p => p.ParamId == paramId);
            if (param == null) return;

            RowParamItem.Remove(param);
        }

        /// <summary>
        /// 写参数值
        /// </summary>
        /// <param name="sn"></param>
        public virtual bool WriteParamData(string sn)
        {
            // Every item is written; the row reports success only if all items succeed.
            bool result = true;
            foreach (RowParamItem param in RowParamItem)
            {
                if (!param.WriteParamData(sn)) result = false;
            }
            return result;
        }

        /// <summary>
        /// 读参数值
        /// </summary>
        /// <param name="sn"></param>
        public virtual bool ReadParamData(string sn)
        {
            // Every item is read; the row reports success only if all items succeed.
            bool result = true;
            foreach (RowParamItem param in RowParamItem)
            {
                if (!param.ReadParamData(sn)) result = false;
            }
            return result;
        }

        /// <summary>
        /// 界面语言配置，在加载参数文件之后执行，传入语言标识。
        /// </summary>
        /// <param name="languageFlag">语言标识，1为中文，其他为英文</param>
        public virtual void Translate(int languageFlag)
        {
            foreach (RowParamItem param in RowParamItem)
            {
                param.Translate(languageFlag);
            }
        }

        /// <summary>
        /// 界面语言配置，在加载参数文件之后执行，传入语言标识。
        /// </summary>
        /// <param name="language">语言标识</param>
        public virtual void Translate(string language)
        {
            foreach (RowParamItem param in RowParamItem)
            {
                param.Translate(language);
            }
        }

        public virtual RowParam Differences(RowParam leftParam)
        {
            var lParam = leftParam;

            // A null row to compare against yields no difference.
            if (lParam == null) return null;

            // The result keeps this row's RowNo, so it can be matched by row number like the
            // source row.
            var differencesParam = new RowParam { RowNo = RowNo };

            //是否有差异项
            bool hasDiff = false;
            foreach (RowParamItem p in RowParamItem)
            {
                //找到相同配置项,但内容可能不同
                RowParamItem l = lParam.RowParamItem.Find(t => t.ParamId == p.ParamId);
                // Items with no counterpart in the other row are neither compared nor counted as a
                // difference.
                if (l == null) continue;

                //求配置项的差集
                ParamBase diffParam = p.Differences(l);

                //没有差异，跳过
                if (diffParam == null) continue;

                // One differing item is enough to set the flag; the loop still visits the rest,
                // but only the flag is used afterwards.
                hasDiff = true;
            }

            //如果没有差异则返回
            if (!hasDiff) return null;

            //此处需要将所有参数项填充到差集集合中，这样才能向设备中写入完整的参数项
            foreach (RowParamItem p in RowParamItem)
            {
                //找到相同配置项,但内容可能不同
                RowParamItem l = lParam.RowParamItem.Find(t => t.ParamId == p.ParamId);
                // The same ParamId match decides membership. With items 1, 2 and 3 here, items 1
                // and 2 in the other row, and only item 2 differing, the result holds this row's
                // own instances of items 1 and 2.
                if (l == null) continue;

                //将配置项添加到集合中
                differencesParam.RowParamItem.Add(p);
            }

            // A difference requires at least one matched item, so the count is non-zero whenever
            // this point is reached.
            if (differencesParam.RowParamItem.Count() > 0) return differencesParam;

            return null;
        }
    }
}
