/*
 * A lazily created singleton wraps a native USB port manager. It turns native device records into
 * managed DeviceDetailClr copies and passes them to a link callback. The private constructor
 * allocates and constructs the native manager. Dispose destructs and frees it through
 * ReleaseUsbManager. Callers reach the manager only through instance(), which builds the object on
 * first use and returns the same object afterwards.
 */
using System;
using Interop.Native;

namespace SyvaZa
{
    public enum DeviceLinkStatusClr
    {
        deviceRemoved = 0,
        deviceLinked = 1,
    }

    public enum JALREVANDeviceMode
    {
        JALREVANMode = 0,
        UDiskMode = 1,
    }

    public delegate void UsbLinkHandler(DeviceDetailClr deviceDetail);

    public class DeviceDetailClr
    {
        public int HubIndex;
        public int PortIndex;
        public ushort pid;
        public ushort vid;
        public uint serialNum;
        public DeviceLinkStatusClr linkedStatus;
        public sbyte[] detailPath;
        public sbyte[] sn;
        public bool IsOpen;// 是否已打开
        public bool IsNew;// 重复插拔,保持原有打开状态 
    }

    public partial class CPortUsbManagerClr : IDisposable
    {
        /// <summary>
        /// Callback that ExcuteHandler invokes. While it is null, device events are converted and
        /// then dropped.
        /// </summary>
        protected UsbLinkHandler m_linkHander;

        public static CPortUsbManagerClr instance()
        {
            if (null == m_pManager)
            {
                //  这地方不能再部分函数调用当前函数,得从外部调用一次,然后再进行部分函数调用
                m_pManager = new CPortUsbManagerClr();
            }

            return m_pManager;
        }

        /// <summary>
        /// Copies the native record into a managed DeviceDetailClr tagged with the given status
        /// before calling the handler, so the handler never sees the native pointer.
        /// </summary>
        public unsafe void ExcuteHandler(Element* deviceDetail, DeviceLinkStatusClr linkedStatus)
        {
            DeviceDetailClr s = BulidDeviceDetailClrData(deviceDetail, linkedStatus);

            if (null != m_linkHander)
            {
                m_linkHander(s);
            }
        }

        /*
        获取端口关联的HubPort
        入参
        SerialNum:端口端口序列号 
        */
        public unsafe bool GetHubPortBySN(std.Buffer* sn, sbyte* hubPortName, int hubPortNameLen)
        {
            return Module1.GetHubPortName((std.ff*)sn, hubPortName, hubPortNameLen);
        }

        /// <summary>
        /// Copies pid, vid, serialNum and IsOpen and takes linkedStatus from the argument.
        /// HubIndex, PortIndex, sn and IsNew keep their defaults (0, null, false).
        /// </summary>
        public unsafe DeviceDetailClr BulidDeviceDetailClrData(Element* deviceDetail, DeviceLinkStatusClr linkedStatus)
        {
            DeviceDetailClr s = new DeviceDetailClr();
            s.linkedStatus = linkedStatus;
            s.pid = deviceDetail->pid;
            s.vid = deviceDetail->vid;
            s.serialNum = deviceDetail->serialNum;
            s.IsOpen = deviceDetail->IsOpen;
            // detailPath must be zero-terminated; the scan stops at the first zero byte, so bytes
            // 'a','b',0 give nLenPath 2 and a two-element array without the terminator.
            sbyte* pDetail = deviceDetail->detailPath;
            while (*pDetail != 0) pDetail++;

            int nLenPath = (int)(pDetail - deviceDetail->detailPath);
            s.detailPath = new sbyte[nLenPath];

            for (int ipath = 0; ipath < nLenPath; ipath++)
            {
                s.detailPath[ipath] = deviceDetail->detailPath[ipath];
            }
            return s;
        }

        /// <summary>
        /// Allocates 52 bytes for the native manager. If allocation returns null, m_pUsbManager
        /// stays null. If construction throws, the block is freed and the exception rethrown.
        /// </summary>
        private unsafe CPortUsbManagerClr()
        {
            PortUsbManager* memory = (PortUsbManager*)Module1.AllocateMemory(52u);
            try
            {
                m_pUsbManager = memory != null ? Module1.ConstructPortUsbManager(memory) : null;
            }
            catch
            {
                Module1.delete(memory);
                throw;
            }
        }

        public unsafe bool GetJalrevanPort(ThreadRecord* gPort, sbyte[] portInfo)
        {
            return true;
        }

        /// <summary>
        /// Releases the native manager only when disposing is true; a call with false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseUsbManager();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the native destructor, then frees the memory, then clears the pointer, so a second
        /// call finds null and does nothing.
        /// </summary>
        private unsafe void ReleaseUsbManager()
        {
            if (null != m_pUsbManager)
            {
                Module1.DestructPortUsbManager(m_pUsbManager);
                Module1.delete(m_pUsbManager);
                m_pUsbManager = null;
            }
        }

        /// <summary>
        /// Single shared instance, created by the first call to instance().
        /// </summary>
        private static CPortUsbManagerClr m_pManager = null;

        private unsafe PortUsbManager* m_pUsbManager;
    }
}
