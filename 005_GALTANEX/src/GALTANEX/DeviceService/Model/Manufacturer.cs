namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// unknown is 0, so an unset value means no manufacturer was identified. The other two values
    /// are fixed at 1 and 2.
    /// </summary>
    public enum Manufacturer
    {
        /// <summary>
        /// 未知厂家
        /// </summary>
        unknown = 0,

        /// <summary>
        /// 海能达
        /// </summary>
        Calviria = 1,

        /// <summary>
        /// 竞业海能达
        /// </summary>
        JingYi = 2
    }
}
