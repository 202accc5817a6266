/*
 * Holds one device row in a push result list: the device and officer identity, whether the push
 * succeeded, a message, a status text and the finish time. Properties notify bindings only when
 * the value actually changes. The finish time is kept twice, as a DateTime and as its string form.
 * Each of those two setters updates the other, so either can be assigned and both stay in step,
 * but only the string property raises a notification.
 */
using GalaSoft.MvvmLight;
using System;

namespace JALREVAN.Plug.PushWriteFrequency.UI.ViewModels
{
    public class PushWriteFrequencyItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields; _finishedTime starts at DateTime.MinValue and _finishedTimeStr at null,
        /// and each mirrors the other once either time property is set.
        /// </summary>
        private string _serialNumber;
        private string _modelName;
        private string _userNumber;
        private string _UserName;
        private string _groupCode;
        private string _groupName;
        private string _title;
        private string _level;
        private bool? _isPushSuccess;
        private string _message;
        private string _pushStatus;
        private DateTime _finishedTime;
        private string _finishedTimeStr;

        /// <summary>
        /// 机身号
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                // Ordinal string comparison, so reassigning the same text sends no notification.
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                    RaisePropertyChanged("SerialNumber");
                }
            }
        }
        /// <summary>
        /// 设备型号
        /// </summary>
        public string ModelName
        {
            get { return _modelName; }
            set
            {
                if (_modelName != value)
                {
                    _modelName = value;
                    RaisePropertyChanged("ModelName");
                }
            }
        }

        /// <summary>
        /// 警员编号
        /// </summary>
        public string UserNumber
        {
            get { return _userNumber; }
            set
            {
                if (_userNumber != value)
                {
                    _userNumber = value;
                    RaisePropertyChanged("UserNumber");
                }
            }
        }

        /// <summary>
        /// 姓名
        /// </summary>
        public string UserName
        {
            get { return _UserName; }
            set
            {
                if (_UserName != value)
                {
                    _UserName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// 警种代码
        /// </summary>
        public string GroupCode
        {
            get { return _groupCode; }
            set
            {
                if (_groupCode != value)
                {
                    _groupCode = value;
                    RaisePropertyChanged("GroupCode");
                }
            }
        }

        /// <summary>
        /// 警种名称
        /// </summary>
        public string GroupName
        {
            get { return _groupName; }
            set
            {
                if (_groupName != value)
                {
                    _groupName = value;
                    RaisePropertyChanged("GroupName");
                }
            }
        }

        /// <summary>
        /// 警衔
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// 级别
        /// </summary>
        public string Level
        {
            get { return _level; }
            set
            {
                if (_level != value)
                {
                    _level = value;
                    RaisePropertyChanged("Level");
                }
            }
        }
        /// <summary>
        /// 推送是否成功
        /// </summary>
        public bool? IsPushSuccess
        {
            get { return _isPushSuccess; }
            set
            {
                // Has three states, true, false and null; the lifted != treats null against null
                // as equal, so only a real change notifies.
                if (_isPushSuccess != value)
                {
                    _isPushSuccess = value;
                    RaisePropertyChanged("IsPushSuccess");
                }
            }
        }

        /// <summary>
        /// 消息
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    RaisePropertyChanged("Message");
                }
            }
        }


        /// <summary>
        /// 推送状态
        /// </summary>
        public string PushStatus
        {
            get { return _pushStatus; }
            set
            {
                if (_pushStatus != value)
                {
                    _pushStatus = value;
                    RaisePropertyChanged("PushStatus");
                }
            }
        }


        /// <summary>
        /// 设备推送完成时间
        /// </summary>
        public DateTime DTFinishedTime
        {
            get
            {
                return _finishedTime;
            }
            set
            {
                // DTFinishedTime itself raises no notification; bindings learn of the change
                // through FinishedTime. Assigning default(DateTime) at the start changes nothing,
                // so FinishedTime stays null.
                if (_finishedTime != value)
                {
                    _finishedTime = value;
                    // Example: setting 10:00:00.500 stores it, FinishedTime becomes its
                    // current-culture text without milliseconds, and that setter parses the text
                    // back. _finishedTime then ends up at 10:00:00, and the loop stops because the
                    // text is unchanged.
                    FinishedTime = _finishedTime.ToString();
                }
            }
        }
        public string FinishedTime
        {
            get { return _finishedTimeStr; }
            set
            {
                if (_finishedTimeStr != value)
                {
                    _finishedTimeStr = value;
                    RaisePropertyChanged("FinishedTime");
                    // Convert.ToDateTime parses with the current culture. Text it cannot parse is
                    // swallowed, so FinishedTime keeps that text while DTFinishedTime keeps its
                    // previous value.
                    try
                    {
                        // Recursion ends once the text round-trips. Assigning null after a value
                        // yields DateTime.MinValue, so FinishedTime is replaced by MinValue's
                        // text.
                        DTFinishedTime = Convert.ToDateTime(_finishedTimeStr);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
