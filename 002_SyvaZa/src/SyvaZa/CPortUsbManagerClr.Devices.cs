// The device members of the port manager that ProtocolFrameWorkClr calls. Their native core is
// lost; the devices here are the simulated recorders (stubs/RecorderSimulator).
using System.Collections.Generic;
using System.Linq;
using Interop.Native;
using RecorderSimulator;

namespace SyvaZa
{
    public partial class CPortUsbManagerClr
    {
        /// <summary>Device paths of the devices opened and not closed since.</summary>
        private readonly HashSet<string> m_opened = new HashSet<string>();

        /// <summary>Device paths listed by the last GetCurDeviceList.</summary>
        private HashSet<string> m_listed = new HashSet<string>();

        /// <summary>
        /// The handler hears each device that appears or goes from now on, with its device path,
        /// beside the handlers registered before it.
        /// </summary>
        public unsafe void RegisterServe(UsbLinkHandler linkEvent)
        {
            m_linkHander += linkEvent;
            Module1.WatchLinks(m_pUsbManager, ExcuteHandler);
        }

        /// <summary>
        /// The devices linked now, with hub and port, serial number, whether they are open, and
        /// whether they are new since the last call. The location is always known here, so
        /// isUseLocation changes nothing.
        /// </summary>
        public unsafe DeviceDetailClr[] GetCurDeviceList(bool isUseLocation)
        {
            var devices = new List<DeviceDetailClr>();
            var listed = new HashSet<string>();
            foreach (Recorder recorder in Recorders.ProtocolDevices())
            {
                Element* device = Module1.NewElement(recorder);
                lock (m_opened)
                {
                    device->IsOpen = m_opened.Contains(recorder.DevicePath);
                }
                DeviceDetailClr detail = BulidDeviceDetailClrData(device, DeviceLinkStatusClr.deviceLinked);
                detail.HubIndex = device->HubIndex;
                detail.PortIndex = device->PortIndex;
                detail.sn = ToSbytes(NativeStringHelper.FromNativeString(device->sn));
                detail.IsNew = !m_listed.Contains(recorder.Folder);
                Module1.delete(device);
                devices.Add(detail);
                listed.Add(recorder.Folder);
            }
            m_listed = listed;
            return devices.ToArray();
        }

        /// <summary>
        /// A native device record from the managed one; the caller deletes it.
        /// </summary>
        public unsafe Element* BulidDeviceDetailData(DeviceDetailClr deviceClr, DeviceLinkStatusClr linkedStatus)
        {
            Element* device = (Element*)Module1.AllocateZeroed((uint)sizeof(Element));
            device->HubIndex = deviceClr.HubIndex;
            device->PortIndex = deviceClr.PortIndex;
            device->pid = deviceClr.pid;
            device->vid = deviceClr.vid;
            device->serialNum = deviceClr.serialNum;
            device->IsOpen = deviceClr.IsOpen;
            device->IsNew = (byte)(deviceClr.IsNew ? 1 : 0);
            Module1.CopyText(FromSbytes(deviceClr.detailPath), device->detailPath, 500);
            Module1.CopyText(FromSbytes(deviceClr.sn), device->sn, 32);
            return device;
        }

        /// <summary>
        /// Opens the linked device at that device path; false when it is not linked.
        /// </summary>
        public unsafe bool OpenDevice(Element* deviceDetail)
        {
            string path = NativeStringHelper.FromNativeString(deviceDetail->detailPath);
            if (!Recorders.ProtocolDevices().Any(r => r.DevicePath == path))
            {
                return false;
            }
            lock (m_opened)
            {
                m_opened.Add(path);
            }
            return true;
        }

        /// <summary>
        /// Closes the device at that device path; false when it was not open.
        /// </summary>
        public unsafe bool CloseDevice(Element* deviceDetail)
        {
            lock (m_opened)
            {
                return m_opened.Remove(NativeStringHelper.FromNativeString(deviceDetail->detailPath));
            }
        }

        private static sbyte[] ToSbytes(string text)
        {
            return (sbyte[])(System.Array)System.Text.Encoding.Default.GetBytes(text);
        }

        private static string FromSbytes(sbyte[] text)
        {
            return text == null ? string.Empty : System.Text.Encoding.Default.GetString((byte[])(System.Array)text).TrimEnd('\0');
        }
    }
}
