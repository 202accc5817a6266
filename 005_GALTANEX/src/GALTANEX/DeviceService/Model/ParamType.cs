namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// BaseParam covers a span of fixed length. OneDimensionalParam covers a span whose length is
    /// determined dynamically.
    /// </summary>
    public enum ParamType
    {
        /// <summary>
        /// 基础参数（指定长度的跨度）
        /// </summary>
        BaseParam = 0,

        /// <summary>
        /// 一维参数（动态长度的跨度）
        /// </summary>
        OneDimensionalParam = 1
    }
}
