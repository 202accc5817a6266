using System.Linq;
using System.Text;
using GALTANEX.DeviceSDK.Models;
using SyvaZa;

namespace GALTANEX.DeviceSDK
{
    /// <summary>
    /// The recorders that answer the recorder protocol (setting mode), as the protocol framework
    /// lists them; A12API sends them commands by serial number.
    /// </summary>
    public class AmbaSDK
    {
        private static readonly object _lockObj = new object();

        private static ProtocolFrameWorkClr _framework;

        /// <summary>
        /// The recorders linked now, each opened when it is not yet; never null. It registers no
        /// link handler with the framework (the device layer does).
        /// </summary>
        public static DeviceDetail[] GetCurDeviceList()
        {
            lock (_lockObj)
            {
                if (_framework == null)
                {
                    _framework = new ProtocolFrameWorkClr();
                }
                var devices = _framework.GetCurDeviceList(true) ?? new DeviceDetailClr[0];
                return devices.Select(device => new DeviceDetail
                {
                    SN = ToText(device.sn),
                    ProductId = string.Empty,
                    HubIndex = device.HubIndex,
                    PortIndex = device.PortIndex,
                    PID = device.pid,
                    VID = device.vid,
                    IsNew = device.IsNew,
                    IsOpen = device.IsOpen || _framework.OpenDevice(device),
                    SDKType = SDKType.SC,
                }).ToArray();
            }
        }

        private static string ToText(sbyte[] text)
        {
            return text == null ? string.Empty : Encoding.Default.GetString((byte[])(System.Array)text).TrimEnd('\0');
        }
    }
}
