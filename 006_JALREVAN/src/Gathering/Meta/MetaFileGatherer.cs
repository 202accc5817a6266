namespace Gathering.Meta
{
    using UsbFileHandling;

    /// <summary>
    /// Gathers MISC\metas.data. The source stays on the device after its copy: FileGatherTask
    /// deletes it once every other file of the run is gathered.
    /// </summary>
    internal class MetaFileGatherer : UsbFileHandler
    {
        public MetaFileGatherer(string usbMountDir)
            : base(usbMountDir)
        {
        }

        public override bool CanDelete()
        {
            return false;
        }
    }
}
