/*
 * Describes one parameter store: a header, a flat list of parameters and a DBList of row-based
 * parameters; CommonTemplate keeps a list of these and searches them.
 */
using GALTANEX.DeviceService.Configs;
using System;
using System.Collections.Generic;

namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// Serializable so that TemplateData.Clone can carry it through its BinaryFormatter round trip.
    /// </summary>
    [Serializable]
    public class ParamStore
    {
        /// <summary>
        /// HPS文件后綴
        /// </summary>
        public static readonly string HPSFileExtension=".hps";
        /// <summary>
        /// 單個文件身份和版本說明
        /// </summary>
        public PSHeader PSHeader { get; set; }
        /// <summary>
        /// 存在非DBList類型參數
        /// </summary>
        public IList<DBParam> DBParams { get; set; }
        /// <summary>
        /// 保存DBList類型參數
        /// </summary>
        public DBList DBList { get; set; }
    }
}
