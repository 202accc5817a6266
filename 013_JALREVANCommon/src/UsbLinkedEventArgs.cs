using System;

namespace JALREVAN.Common
{
    /// <summary>
    /// Data of RecorderOperation.UsbLinked: which recorder linked or unlinked.
    /// </summary>
    public class UsbLinkedEventArgs : EventArgs
    {
        public UsbLinkedEventArgs(int seqNum, DeviceLinkStatus deviceLinkStatus, string sn, string modelName, string modelNumber)
        {
            SeqNum = seqNum;
            DeviceLinkStatus = deviceLinkStatus;
            SN = sn;
            ModelName = modelName;
            ModelNumber = modelNumber;
        }

        /// <summary>
        /// The recorder's place in the device list (1 for the first; 0 is the batch entry).
        /// </summary>
        public int SeqNum { get; private set; }

        public DeviceLinkStatus DeviceLinkStatus { get; private set; }

        public string SN { get; private set; }

        public string ModelName { get; private set; }

        public string ModelNumber { get; private set; }
    }
}
