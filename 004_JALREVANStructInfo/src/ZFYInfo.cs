namespace JALREVAN.StructInfo
{
    /// <summary>
    /// 执法仪信息
    /// </summary>
    public struct ZFYInfo
    {
        /// <summary>
        /// 终端用户唯一标识
        /// </summary>
        public string UserNo { get; set; }
        /// <summary>
        /// 用户姓名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 用户单位编号
        /// </summary>
        public string UnitNo { get; set; }
        /// <summary>
        /// 用户单位姓名或单位名称或机构名称
        /// </summary>
        public string UnitName { get; set; }
        /// <summary>
        /// 指挥调度平台登录账号
        /// </summary>
        public string PocUserName { get; set; }
        /// <summary>
        /// 指挥调度平台登录密码
        /// </summary>
        public string PocPassword { get; set; }
        /// <summary>
        /// 执法平台登录账号
        /// </summary>
        public string DemUserName { get; set; }
        /// <summary>
        /// 执法平台登录密码
        /// </summary>
        public string DemPassword { get; set; }
        /// <summary>
        /// 执法平台域登录账号
        /// </summary>
        public string DemDomain { get; set; }
    }

}
