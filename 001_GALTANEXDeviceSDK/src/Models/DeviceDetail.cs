namespace GALTANEX.DeviceSDK.Models
{
    /// <summary>
    /// One recorder as an SDK lists it. A struct: the SDKs fill the elements of an array in place.
    /// </summary>
    public struct DeviceDetail
    {
        public string SN { get; set; }

        public string ProductId { get; set; }

        public int HubIndex { get; set; }

        public int PortIndex { get; set; }

        /// <summary>
        /// The SDK that reaches the recorder; the device layer picks its client by it.
        /// </summary>
        public SDKType SDKType { get; set; }

        /// <summary>
        /// The IdCode of the standard SDK that lists the recorder (StandardSDKManager.GetSDKByIdCode).
        /// </summary>
        public int SDKIdCode { get; set; }

        public int PID { get; set; }

        public int VID { get; set; }

        /// <summary>
        /// Listed for the first time since the previous list.
        /// </summary>
        public bool IsNew { get; set; }

        public bool IsOpen { get; set; }
    }

    /// <summary>
    /// The SDK that reaches a recorder. SC is the recorder protocol (AmbaSDK, A12API) and the
    /// default; RMV and StandardSDK are one value, as are HID and CalviriaSDK.
    /// </summary>
    public enum SDKType
    {
        SC = 0,
        RMV = 1,
        HID = 2,
        StandardSDK = RMV,
        CalviriaSDK = HID,
    }
}
