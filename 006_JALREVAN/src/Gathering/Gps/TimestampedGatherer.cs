namespace Gathering.Gps
{
    using System;
    using FileGathering.Models;
    using UsbFileHandling;

    /// <summary>
    /// Gathers GPS\*.gps files. The copy's name starts with the time of gathering, so a file the
    /// device writes again under the same name never replaces one gathered before.
    /// </summary>
    internal class TimestampedGatherer : UsbFileHandler
    {
        public TimestampedGatherer(string usbMountDir)
            : base(usbMountDir)
        {
        }

        public override string GetTargetPath(GatherItem task)
        {
            // "GPS\a.gps" becomes "GPS\20240101120000_a.gps".
            string relativePath = base.GetTargetPath(task);
            int nameIndex = relativePath.LastIndexOfAny(new char[] { '\\', '/' }) + 1;
            return relativePath.Substring(0, nameIndex) + DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + relativePath.Substring(nameIndex);
        }
    }
}
