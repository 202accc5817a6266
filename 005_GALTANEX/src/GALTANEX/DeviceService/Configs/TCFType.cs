namespace GALTANEX.DeviceService.Configs
{
    /// <summary>
    /// Values of <see cref="TCFReadMe.TemplateType"/>.
    /// </summary>
    public static class TCFType
    {
        /// <summary>
        /// An ordinary parameter template.
        /// </summary>
        public const int Normal = 0;
    }
}
