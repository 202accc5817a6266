/*
 * A facade sets up native logging and then the protocol framework on construction. It forwards
 * handler registration, device listing, opening and closing to the CPortUsbManagerClr singleton.
 * Open and close each build a temporary native record from the managed one, set its IsNew flag,
 * call the manager and free the record.
 */
using System;
using Interop.Native;

namespace SyvaZa
{
    public class ProtocolFrameWorkClr : IDisposable
    {
        public ProtocolFrameWorkClr()
        {
            Module1.InitializeLog4cpp_Protocol();
            Module1.InitializeProtocolFramework();
        }

        public void RegisterServe(UsbLinkHandler linkEvent)
        {
            CPortUsbManagerClr.instance().RegisterServe(linkEvent);
        }

        public DeviceDetailClr[] GetCurDeviceList(bool isUseLocation)
        {
            return CPortUsbManagerClr.instance().GetCurDeviceList(isUseLocation);
        }

        /// <summary>
        /// The record is marked linked with IsNew 1 and freed right after OpenDevice returns,
        /// whatever the result.
        /// </summary>
        public unsafe bool OpenDevice(DeviceDetailClr deviceClr)
        {
            Element* deviceDetail = CPortUsbManagerClr.instance().BulidDeviceDetailData(deviceClr, DeviceLinkStatusClr.deviceLinked);
            deviceDetail->IsNew = 1;
            bool rt = CPortUsbManagerClr.instance().OpenDevice(deviceDetail);
            Module1.delete(deviceDetail);
            return rt;
        }

        /// <summary>
        /// The record is marked removed with IsNew 0 and freed after CloseDevice returns.
        /// </summary>
        public unsafe bool CloseDevice(DeviceDetailClr deviceClr)
        {
            Element* deviceDetail = CPortUsbManagerClr.instance().BulidDeviceDetailData(deviceClr, DeviceLinkStatusClr.deviceRemoved);
            deviceDetail->IsNew = 0;
            bool rt = CPortUsbManagerClr.instance().CloseDevice(deviceDetail);
            Module1.delete(deviceDetail);
            return rt;
        }

        /// <summary>
        /// Empty, so disposing does not undo the initialisation done in the constructor.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
