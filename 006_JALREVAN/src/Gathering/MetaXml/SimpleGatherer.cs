namespace Gathering.MetaXml
{
    using UsbFileHandling;

    /// <summary>
    /// Gathers the *.meta.xml companions beside their main file, to their device-relative path,
    /// then deletes them on the device.
    /// </summary>
    internal class SimpleGatherer : UsbFileHandler
    {
        public SimpleGatherer(string usbMountDir)
            : base(usbMountDir)
        {
        }
    }
}
