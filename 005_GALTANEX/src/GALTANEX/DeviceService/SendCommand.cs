/*
 * Outgoing command messages built on CommandBase. SendCommandBase adds a send timestamp held both
 * as the JSON string "SendTime" and as a JsonIgnore DateTime, and each setter rewrites the other.
 * SendProcessCommand adds a progress value and a task type, using the same int/enum pairing as
 * Command. SendSyncDateTimeCommandBase adds a CurrentTime pair built the same way as SendTime.
 * SendPasswordCommand adds the password text.
 */
using Newtonsoft.Json;
using System;

namespace GALTANEX.DeviceService
{

    /// <summary>
    /// 下发的一般指令
    /// </summary>
    [Serializable]
    public class SendCommandBase : CommandBase
    {
        private string _sendTimeStr;
        private DateTime _sendTime;
        /// <summary>
        /// 指令发送时间
        /// </summary>
        [JsonProperty( PropertyName = "SendTime")]
        public string SendTimeStr
        {
            get
            {
                return _sendTimeStr;
            }
            set
            {
                _sendTimeStr = value;
                try
                {
                    // Null becomes DateTime.MinValue. Text that fails to parse leaves _sendTime at
                    // its previous value, because the exception is swallowed while the string is
                    // still kept.
                    _sendTime =Convert.ToDateTime(value);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// 指令发送时间
        /// </summary>
        [JsonIgnore]
        public DateTime SendTime
        {
            get
            {
                return _sendTime;
            }
            set
            {
                _sendTime = value;               
                try
                {
                    // Produces a four-digit year, a 24-hour clock and three millisecond digits,
                    // which the SendTimeStr setter can parse back.
                    _sendTimeStr= _sendTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                }
                catch (Exception)
                { 
                  
                }
            }
        }

        public SendCommandBase()
        {
            // Both forms start as matching empty values, set directly so that no parse runs.
            _sendTimeStr = string.Empty;
            _sendTime = DateTime.MinValue;
        }
    }

    [Serializable]
    public class SendProcessCommand : SendCommandBase
    {
        private int _taskTypeValue;
        private TaskTypeEnum _taskType;
        /// <summary>
        /// Progress is a plain int with no range check. It is serialized as "Progress" without any
        /// pairing.
        /// </summary>
        private int _progress;

        /// <summary>
        /// 进度值
        /// </summary>
        public int Progress
        {
            get { return _progress; }
            set { _progress = value; }
        }

        /// <summary>
        /// 请求下载的数据类型
        /// </summary>
        [JsonProperty(PropertyName = "TaskType")]
        public int TaskTypeValue
        {
            get
            {
                return _taskTypeValue;
            }
            set
            {
                _taskTypeValue = value;
                try
                {
                    // The cast keeps any int, even one with no named TaskTypeEnum member, so
                    // TaskType always mirrors the raw "TaskType" number.
                    _taskType =(TaskTypeEnum)value ;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 请求下载的数据类型
        /// </summary>
        [JsonIgnore]
        public TaskTypeEnum TaskType
        {
            get
            {
                return _taskType;
            }
            set
            {
                _taskType = value;
                try
                {
                    // Setting TaskType in code keeps the serialized "TaskType" number in step.
                    _taskTypeValue=(int)value;
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// 通用的下发时间指令，指令响应的是下发时间点
    /// </summary>
    [Serializable]
    public class SendSyncDateTimeCommandBase : SendCommandBase
    {
        private string _currentTimeStr;
        private DateTime _currentTime;
        /// <summary>
        /// 当前下发指令中的时间
        /// </summary>
        [JsonProperty(PropertyName = "CurrentTime")]
        public string CurrentTimeStr
        {
            get { return _currentTimeStr; }
            set {
                _currentTimeStr = value;
                try
                {
                    // Same rule as SendTimeStr: null gives MinValue, and unparseable text leaves
                    // _currentTime unchanged.
                    _currentTime = Convert.ToDateTime(value);
                }
                catch (Exception)
                {
                }
             }
        }
        /// <summary>
        /// 当前下发指令中的时间
        /// </summary>
        [JsonIgnore]
        public DateTime CurrentTime
        {
            get { return _currentTime; }
            set {
                _currentTime = value;
                try
                {

                    // Written in the same text format as SendTime, so a receiver can parse both
                    // timestamps alike.
                    _currentTimeStr = _currentTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                }
                catch (Exception)
                {

                }
            }
        }

        public SendSyncDateTimeCommandBase()
        {
            // A new instance sends an empty "CurrentTime" string until CurrentTime or
            // CurrentTimeStr is set.
            _currentTimeStr = string.Empty;
            _currentTime = DateTime.MinValue;
        }
    }


    /// <summary>
    /// Adds one property, serialized under its own name "Password" as a plain string field of the
    /// message.
    /// </summary>
    [Serializable]
    public class SendPasswordCommand : SendCommandBase
    {
        /// <summary>
        /// 下发的口令
        /// </summary>
        public string Password { get; set; }
    }

}
