/*
 * Holds a list of parameters and reads or writes all of them on a device in list order. Lookup and
 * removal match on ParamId and act on the first match only, so with a duplicate id the later
 * entries stay in place. Both bulk operations return true for an empty list. Both stop at the
 * first item that reports failure, leaving the later items unread or unwritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALTANEX.DeviceService.Model
{
    [Serializable]
    public class ParamCollection : List<ParamBase>
    {
        public void AddParamItem(ParamBase paramItem)
        {
            Add(paramItem);
        }

        public void RemoveParamItem(int paramId)
        {
            var param = this.FirstOrDefault(p => p.ParamId == paramId);
            if (param == null) return;

            Remove(param);
        }

        /// <summary>
        /// 根据配置项Id获取对应配置项
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public ParamBase GetParamByParamId(int paramId)
        {
            // Returns null when no parameter has this id.
            var param = this.FirstOrDefault(p => p.ParamId == paramId);
            return param;
        }

        #region 读写所有配置信息
        /// <summary>
        /// 写入所有的参数项
        /// </summary>
        /// <returns></returns>
        public bool WriteParamData(string sn)
        {
            if (this.Count == 0)
            {
                return true;
            }
            var isWriteSuccess = false;
            foreach (var param in this)
            {
                isWriteSuccess = param.WriteParamData(sn);
                // Items before the failing one have already been written to the device and stay
                // written.
                if (!isWriteSuccess) return false;
            }

            return true;
        }

        /// <summary>
        /// 读入所有的参数项
        /// </summary>
        /// <returns></returns>
        public bool ReadParamData(string sn)
        {
            if (this.Count == 0)
            {
                return true;
            }
            var isReadSuccess = false;
            foreach (var param in this)
            {
                isReadSuccess = param.ReadParamData(sn);
                // Items after the failing one keep whatever values they held before this call.
                if (!isReadSuccess) return false;
            }

            return true;
        }
        #endregion
    }
}
