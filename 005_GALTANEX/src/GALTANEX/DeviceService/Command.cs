/*
 * Data classes for JSON messages that come back from a device. Each enum- or time-typed value
 * keeps two backing fields: a raw int or string form that Json.NET reads and writes under a fixed
 * name, and a typed form marked JsonIgnore. Setting either form rewrites the other. A deserialized
 * "Command" number therefore also fills Command, and a RecvTime set as a DateTime also produces
 * its text. The response classes layer receive time, status, battery level and device details on
 * top of CommandBase.
 */
using Newtonsoft.Json;
using System;

namespace GALTANEX.DeviceService
{
    /// <summary>
    /// 指令基类，实现了指令标识，指令类型，数据转递功能
    /// 通过json传递，控制命令，数据传递，json的设计为了支持远程扩展
    /// </summary>
    [Serializable]
    public class CommandBase
    {
        #region 基类属性集
        private int _commandValue = 0;
        private CommandEnum _command;

        private string _guid;
        /// <summary>
        /// 唯一值
        /// </summary>
        public string GUID
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        private string _sn;
        /// <summary>
        /// 设备sn号
        /// </summary>
        public string SN
        {
            get
            {
                return _sn;
            }
            set
            {
                _sn = value;
            }
        }

        /// <summary>
        /// 指令编码
        /// </summary>
        [JsonProperty(PropertyName="Command")]
        public int CommandValue
        {
            get { return _commandValue; }
            set
            {
                _commandValue = value;
                try
                {
                    // An int-to-enum cast keeps any number, even one with no named CommandEnum
                    // member, so Command mirrors whatever value arrived. For example, 7 stays 7 in
                    // both fields.
                    _command = (CommandEnum)value;
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// 指令编码
        /// </summary>
        [JsonIgnore]
        public CommandEnum Command
        {
            get { return _command; }
            set
            {
                _command = value;
                try
                {
                    // Writing the enum side stores its underlying number, so the "Command" JSON
                    // property always follows the last value set through Command.
                    _commandValue = (int)value;
                }
                catch (Exception)
                {

                }
            }
        }
        #endregion

        public CommandBase()
        {

        }
    }

    /// <summary>
    /// 通用的响应指令，含指令接受时间点，还有指令类型
    /// </summary>
    public class ResponseCommandBase : CommandBase
    {
        private string _recvTimeStr;
        private DateTime _recvTime;
        /// <summary>
        /// 设备接受时间
        /// </summary>
        [JsonProperty(PropertyName = "RecvTime")]
        public string RecvTimeStr
        {
            get
            {
                return _recvTimeStr;
            }
            set
            {
                _recvTimeStr = value;
                try
                {
                    // Convert.ToDateTime turns null into DateTime.MinValue and parses text with
                    // the current culture. If the text does not parse, the exception is swallowed:
                    // _recvTime keeps its old value while _recvTimeStr holds the new text.
                    _recvTime = Convert.ToDateTime(value);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// 设备接受时间
        /// </summary>
        [JsonIgnore]
        public DateTime RecvTime
        {
            get { return _recvTime; }
            set
            {
                _recvTime = value;
                try
                {
                    // The text form uses a four-digit year, a 24-hour clock and three millisecond
                    // digits. The RecvTimeStr setter can parse that form back.
                    _recvTimeStr = _recvTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                }
                catch (Exception)
                {

                }
            }
        }

        public ResponseCommandBase()
        {
            // Both forms start as matching empty values without going through either setter. A
            // response with no "RecvTime" property keeps DateTime.MinValue.
            _recvTimeStr = string.Empty;
            _recvTime = DateTime.MinValue;
        }
    }

    /// <summary>
    /// 有返回状态值的指令，该指令用于响应一般请求性质的调用 
    /// </summary>
    [Serializable]
    public class ResponseNormalCommand : ResponseCommandBase
    {
        private int _statusValue;
        private CommandExecuteStatus _status;
        /// <summary>
        /// 返回指令运行状态
        /// </summary>
        [JsonProperty(PropertyName = "Status")]
        public int StatusValue
        {
            get
            {
                return _statusValue;
            }
            set
            {
                _statusValue = value;
                try
                {
                    // Works like CommandValue: the int from "Status" is cast to
                    // CommandExecuteStatus as is, and the cast also keeps numbers with no named
                    // member.
                    _status = (CommandExecuteStatus)value;
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// 返回指令运行状态
        /// </summary>
        [JsonIgnore]
        public CommandExecuteStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                try
                {
                    // Writing Status updates the number that Json.NET serializes as "Status".
                    _statusValue = (int)value;
                }
                catch (Exception)
                {

                }
            }
        }
    }

    /// <summary>
    /// 电池信息
    /// </summary>
    [Serializable]
    public class ResponseBatteryCommand : ResponseCommandBase
    {
        #region 指令属性域
        /// <summary>
        /// 电池电量
        /// </summary>
        public int Battery { get; set; }
        #endregion
    }

    /// <summary>
    /// 设备的固有信息
    /// </summary>
    [Serializable]
    public class ResponseDeviceInfoCommand : ResponseNormalCommand
    {
        /// <summary>
        /// These three are plain pass-through properties with no pairing or parsing. None carries
        /// JsonProperty, so each is serialized under its own property name next to the inherited
        /// status and time fields.
        /// </summary>
        private string hostVersion;
        /// <summary>
        /// 主机编号
        /// </summary>
        public string HostVersion
        {
            get { return hostVersion; }
            set { hostVersion = value; }
        }
        /// <summary>
        /// 机型
        /// </summary>
        private string modelName;
        public string ModelName
        {
            get { return modelName; }
            set { modelName = value; }
        }
        /// <summary>
        /// 生产厂家
        /// </summary>
        private string manufacturer;
        public string Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }
    }
}
