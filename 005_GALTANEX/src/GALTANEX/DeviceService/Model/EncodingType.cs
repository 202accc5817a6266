namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// ASCII is 0, so an unset value selects ASCII encoding.
    /// </summary>
    public enum EncodingType
    {
        /// <summary>
        /// Ascii编码
        /// </summary>
        ASCII,

        /// <summary>
        /// 中文编码
        /// </summary>
        Unicode
    }
}
