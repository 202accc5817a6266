namespace GALTANEX.DeviceService.Model
{
    /// <summary>
    /// Single-ID entries use ParamIdV1_0; multi-dimensional entries use CPSBlockId and ParamIdV1_0s
    /// instead.
    /// </summary>
    public class CPSParamMapping
    {
        /// <summary>
        /// Determine whether this param mapping item is multi dimensional param.
        /// </summary>
        public bool IsMultiDimensionalParam { get; set; }

        public int ParamIdV1_0 { get; set; }

        public int CPSParamId { get; set; }

        public int CPSBlockId { get; set; }

        public int[] ParamIdV1_0s { get; set; }
    }
}
