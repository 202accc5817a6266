namespace JALREVAN.Common
{
    /// <summary>
    /// Whether a recorder was plugged in or pulled out. The plug-ins name each state several ways;
    /// the names of one state share one value.
    /// </summary>
    public enum DeviceLinkStatus
    {
        LinkUp = 1,
        Plugin = LinkUp,
        Plugged = LinkUp,
        UsbDeviceLinked = LinkUp,

        LinkDown = 2,
        Pulled = LinkDown,
        UnPlugged = LinkDown,
        UsbDeviceUnLinked = LinkDown
    }
}
