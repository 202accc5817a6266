/*
 * Integer-backed enums for APN settings: authentication method, bearer technology, MVNO match kind
 * and IP protocol. The explicit values fix which number each name stands for.
 */
namespace JALREVAN.Plug.PushAPN.UI.Model
{
    /// <summary>
    /// 身份验证类型
    /// </summary>
    public enum AuthenticationType : int
    {
        None = 0,
        PAP = 1,
        CHAP = 2,
        PAPOrCHAP = 3
    }
    /// <summary>
    /// 传输类型
    /// </summary>
    public enum Bearer : int
    {
        /// <summary>
        /// Every member after None is a distinct power of two (GPRS=1 up to NR=524288), so several
        /// bearers can be held in one int by bitwise OR.
        /// </summary>
        None = 0,
        GPRS = 1,
        EDGE = 2,
        UMTS = 4,
        IS95A = 8,
        IS95B = 16,
        _1xRTT = 32,
        EVDO_0 = 64,
        EVDO_A = 128,
        HSDPA = 256,
        HSUPA = 512,
        HSPA = 1024,
        EVDO_B = 2048,
        eHRPD = 4096,
        LTE = 8192,
        HSPAP = 16384,
        GSM = 32768,
        TD_SCDMA = 65536,
        IWLAN = 131072,
        LTE_CA = 262144,
        NR = 524288
    }
    /// <summary>
    /// 仿运营商网络
    /// </summary>
    public enum MVNOType : int
    {
        /// <summary>
        /// Values are implicit (None=0 through ICCID=4), so reordering these members changes the
        /// numbers they map to.
        /// </summary>
        None,
        SPN,
        IMSI,
        GID,
        ICCID
    }
    /// <summary>
    /// 网络协议
    /// </summary>
    public enum NetProtocol : int
    {
        IP = 0,
        IPV6 = 1,
        IPV4V6 = 2
    }
}
