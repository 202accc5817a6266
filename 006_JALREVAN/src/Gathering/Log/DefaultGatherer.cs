namespace Gathering.Log
{
    using UsbFileHandling;

    /// <summary>
    /// Gathers the MISC log and timespan files to their device-relative path, then deletes them
    /// on the device.
    /// </summary>
    internal class DefaultGatherer : UsbFileHandler
    {
        public DefaultGatherer(string usbMountDir)
            : base(usbMountDir)
        {
        }
    }
}
