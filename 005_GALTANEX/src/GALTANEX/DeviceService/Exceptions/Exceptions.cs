using System;

namespace GALTANEX.DeviceService.Exceptions
{
  /// <summary>
  /// 设备鉴权类型
  /// </summary>
  public class DeviceAuthorticationExcption : Exception
  {
    /// <summary>
    /// 构造设备认证错误
    /// </summary>    /// <param name="errorcode"></param>
    /// <param name="message"></param>    /// <param name="innerException"></param>
    public DeviceAuthorticationExcption(int errorcode, string message, Exception innerException)
        : base(message, innerException)
    {
      // ErrorCode can only be set here, so it cannot change after construction.
      this.ErrorCode = errorcode;
    }  /// <summary>
    /// 构造设备认证错误
    /// </summary>    /// <param name="errorcode"></param>
    /// <param name="message"></param>
    public DeviceAuthorticationExcption(int errorcode, string message)
        : base(message)
    {
      // Same as the overload above, but without an inner exception.
      this.ErrorCode = errorcode;
    }

    /// <summary>
    /// 错误码
    /// </summary>
    public int ErrorCode { get; private set; }
  }

  /// <summary>
  /// 设备找不到
  /// </summary>
  public class DeviceNotFoundException : Exception
  {
    /// <summary>
    /// 构造设备找不到错误
    /// </summary>    /// <param name="message"></param>
    public DeviceNotFoundException(string message)
        : base(message)
    {

    }
  }
  /// <summary>
  /// 设备服务错误
  /// </summary>
  public class DeviceServiceException : Exception
  {
    /// <summary>
    /// 构造设备服务错误</summary>
    /// <param name="errorcode"></param>      /// <param name="message"></param>
    public DeviceServiceException(int errorcode, string message, Exception innerException)
        : base(message, innerException)
    {
      // The error code travels next to Message. Catch blocks should read ErrorCode rather than
      // parse the text.
      this.ErrorCode = errorcode;
    }  /// <summary>
    /// 构造设备服务错误</summary>
    /// <param name="errorcode"></param>    /// <param name="message"></param>
    public DeviceServiceException(int errorcode, string message)
        : base(message)
    {
      // Same as the overload above, but without an inner exception.
      this.ErrorCode = errorcode;
    }

    /// <summary>
    /// 错误码
    /// </summary>
    public int ErrorCode { get; private set; }
  }

  /// <summary>
  /// 配置错误
  /// </summary>
  public class JALREVANConfigException : Exception
  {
    /// <summary>
    /// 构造配置错误的通用异常
    /// </summary>
    public JALREVANConfigException(string message)
        : base(message)
    {

    }
  }

  /// <summary>
  /// 通讯错误
  /// </summary>
  public class DeviceCommException : Exception
  {
    /// <summary>
    /// 构造设备通讯异常
    /// </summary>
    /// <param name="deviceIdentity">设备标识</param>
    /// <param name="sn">序列号</param>
    public DeviceCommException(string deviceIdentity, string sn)
    {
      // No message is passed to the base constructor, so Message is the default Exception text.
      // Identity and serial number are only available through the properties.
      this.DeviceIdentity = deviceIdentity;
      SN = sn;
    }
    /// <summary>
    /// 设备标识
    /// </summary>
    public string DeviceIdentity { get; private set; }
    /// <summary>
    /// 序列号
    /// </summary>
    public string SN { get; private set; }
  }
}
