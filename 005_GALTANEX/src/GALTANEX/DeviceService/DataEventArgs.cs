using System;
using GALTANEX.DeviceService.Model;

namespace GALTANEX.DeviceService
{
  /// <summary>
  /// 磁盘驱动故障报警
  /// </summary>
  public class DiskDriveFailureEventArgs : EventArgs
  {
    /// <summary>
    /// 构造故障信息
    /// </summary>
    /// <param name="sn"></param>
    /// <param name="message"></param>
    public DiskDriveFailureEventArgs(string sn, string message)
    {
      // Both values are stored as given, with no null check. The private setters keep them fixed
      // for handlers.
      this.SN = sn;
      this.Message = message;
    }


    /// <summary>
    /// 机器序列号
    /// </summary>
    public string SN { get; private set; }
    /// <summary>
    /// 故障信息
    /// </summary>
    public string Message { get; private set; }
  }
  /// <summary>
  /// Usb连接状态改变事件
  /// </summary>
  public class UsbLinkChangedEventArgs : EventArgs
  {     /// <summary>
    /// EventArgs
    /// </summary>
    /// <param name="device"></param>
    public UsbLinkChangedEventArgs(Device device)
    {
      // Stored without a null check. The private setter lets handlers read the device but not
      // replace it.
      this.Device = device;
    }    /// <summary>
    /// Device
    /// </summary>
    public Device Device { get; private set; }
  }

  /// <summary>
  /// 上报前USb已经连接
  /// </summary>
  public class PreReportUsbLinkedEventArgs : EventArgs
  {
    /// <summary>
    /// preReport
    /// </summary>
    /// <param name="device"></param>
    public PreReportUsbLinkedEventArgs(Device device)
    {
      // Same shape as UsbLinkChangedEventArgs. Only the event it is raised with tells the two
      // apart.
      this.Device = device;
    }

    /// <summary>
    /// Device
    /// </summary>
    public Device Device { get; private set; }
  }

  /// <summary>
  /// 验证合法设备失败
  /// </summary>
  public class UsbLinkedErrorEventArgs : EventArgs
  {
    /// <summary>
    /// linkerror
    /// </summary>
    /// <param name="device"></param>
    public UsbLinkedErrorEventArgs(Device device)
    {
      // The device that failed validation is stored as given, with no null check.
      this.Device = device;
    }

    /// <summary>
    /// Device
    /// </summary>
    public Device Device { get; private set; }
  }
}
