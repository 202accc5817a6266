/*
 * Holds one row of per-person parameters for data binding: a numeric index, the device serial and
 * officer identity, group, rank and level text, and two parallel credential sets (Poc and DEM),
 * each with a name, password and domain. Every property writes its private field and raises
 * PropertyChanged under its own name only when the new value differs from the stored one.
 * PersonalParameterDetailViewModel creates one of these per record on the current page, using an
 * object initializer, and the class holds no other logic.
 */
using GalaSoft.MvvmLight;
using System;

namespace JALREVAN.Plug.PushWriteFrequency.UI.ViewModels
{
    public class PersonalParameterDetailItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields, one per property; in this class each is written only by its own setter,
        /// so every change goes through the notification.
        /// </summary>
        private int _index;
        private string _serialNumber;
        private string _userNumber;
        private string _userName;
        private string _groupCode;
        private string _groupName;
        private string _title;
        private string _level;
        private string _PocUserName;
        private string _PocUserPassword;
        private string _PocDomain;
        private string _DEMUserName;
        private string _DEMUserPassword;
        private string _DEMDomain;

        /// <summary>
        /// 编号
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                // Comparing before assigning means setting the same number again raises no
                // PropertyChanged.
                if (_index != value)
                {
                    _index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// 机身号
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                    // The string passed to RaisePropertyChanged must match the property name
                    // exactly; the compiler does not check it, and a mismatch leaves bound
                    // controls showing the old value.
                    RaisePropertyChanged("SerialNumber");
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
                // String != compares contents ordinally, so two separate strings with equal text
                // count as unchanged, while null and empty are different values and do notify.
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
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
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
        /// Poc用户名
        /// </summary>
        public string PocUserName
        {
            // Start of the Poc set; its three properties and the DEM trio below follow the same
            // compare, assign, notify pattern as the identity fields.
            get { return _PocUserName; }
            set
            {
                if (_PocUserName != value)
                {
                    _PocUserName = value;
                    RaisePropertyChanged("PocUserName");
                }
            }
        }

        /// <summary>
        /// Poc用户密码
        /// </summary>
        public string PocUserPassword
        {
            get { return _PocUserPassword; }
            set
            {
                if (_PocUserPassword != value)
                {
                    // Setting null after a non-null value counts as a change and notifies; setting
                    // null over null does not.
                    _PocUserPassword = value;
                    RaisePropertyChanged("PocUserPassword");
                }
            }
        }

        /// <summary>
        /// Poc域
        /// </summary>
        public string PocDomain
        {
            get { return _PocDomain; }
            set
            {
                if (_PocDomain != value)
                {
                    _PocDomain = value;
                    RaisePropertyChanged("PocDomain");
                }
            }
        }

        /// <summary>
        /// DEM用户名
        /// </summary>
        public string DEMUserName
        {
            get { return _DEMUserName; }
            set
            {
                if (_DEMUserName != value)
                {
                    _DEMUserName = value;
                    RaisePropertyChanged("DEMUserName");
                }
            }
        }

        /// <summary>
        /// DEM用户密码
        /// </summary>
        public string DEMUserPassword
        {
            get { return _DEMUserPassword; }
            set
            {
                if (_DEMUserPassword != value)
                {
                    _DEMUserPassword = value;
                    RaisePropertyChanged("DEMUserPassword");
                }
            }
        }

        /// <summary>
        /// DEM域
        /// </summary>
        public string DEMDomain
        {
            get { return _DEMDomain; }
            set
            {
                if (_DEMDomain != value)
                {
                    _DEMDomain = value;
                    // Last notified property; a new field needs its own backing field, comparison
                    // and matching name string before bindings can see it.
                    RaisePropertyChanged("DEMDomain");
                }
            }

        }

    }

}
