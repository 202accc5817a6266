using System.ComponentModel;
using GalaSoft.MvvmLight;

namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// One officer of a batch user import, written to one recorder. Kept in the local user files
    /// by XmlSerializer, so it keeps a parameterless constructor and settable properties.
    /// </summary>
    public class UserModel : ObservableObject, IDataErrorInfo
    {
        private string _modelNumber;
        private string _userName;
        private string _userNo;
        private string _unitName;
        private string _unitNo;
        private string _wlanName;
        private string _wlanPassword;
        private string _btName;
        private string _position;
        private string _rank;
        private bool _isWrited;
        private UserWriteStatus _writeStatus;
        private string _writeStatusText;

        public string ModelNumber
        {
            get { return _modelNumber; }
            set { Set(ref _modelNumber, value); }
        }

        public string UserName
        {
            get { return _userName; }
            set { Set(ref _userName, value); }
        }

        public string UserNo
        {
            get { return _userNo; }
            set { Set(ref _userNo, value); }
        }

        public string UnitName
        {
            get { return _unitName; }
            set { Set(ref _unitName, value); }
        }

        public string UnitNo
        {
            get { return _unitNo; }
            set { Set(ref _unitNo, value); }
        }

        /// <summary>
        /// Name of the recorder's Wi-Fi hotspot.
        /// </summary>
        public string WLANName
        {
            get { return _wlanName; }
            set { Set(ref _wlanName, value); }
        }

        public string WLANPassword
        {
            get { return _wlanPassword; }
            set { Set(ref _wlanPassword, value); }
        }

        /// <summary>
        /// Bluetooth name of the recorder.
        /// </summary>
        public string BTName
        {
            get { return _btName; }
            set { Set(ref _btName, value); }
        }

        public string Position
        {
            get { return _position; }
            set { Set(ref _position, value); }
        }

        public string Rank
        {
            get { return _rank; }
            set { Set(ref _rank, value); }
        }

        public bool IsWrited
        {
            get { return _isWrited; }
            set { Set(ref _isWrited, value); }
        }

        public UserWriteStatus WriteStatus
        {
            get { return _writeStatus; }
            set { Set(ref _writeStatus, value); }
        }

        /// <summary>
        /// WriteStatus as shown in the current language.
        /// </summary>
        public string WriteStatusText
        {
            get { return _writeStatusText; }
            set { Set(ref _writeStatusText, value); }
        }

        /// <summary>
        /// True when no field has an error (see the indexer for the rules).
        /// </summary>
        public bool Validate()
        {
            foreach (string field in new[] { "UserName", "UserNo", "UnitName", "UnitNo", "Position", "Rank", "WLANName", "WLANPassword", "BTName" })
            {
                if (!string.IsNullOrEmpty(this[field]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The error of one field, or an empty string. User name and number are required (the
        /// recorder refuses officer info without them); names hold at most 64 characters, numbers,
        /// the hotspot and Bluetooth names at most 32; a hotspot password is empty or 8 to 63
        /// characters (WPA).
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "UserName":
                        return Check(UserName, true, 64);
                    case "UserNo":
                        return Check(UserNo, true, 32);
                    case "UnitName":
                        return Check(UnitName, false, 64);
                    case "UnitNo":
                        return Check(UnitNo, false, 32);
                    case "Position":
                        return Check(Position, false, 64);
                    case "Rank":
                        return Check(Rank, false, 64);
                    case "WLANName":
                        return Check(WLANName, false, 32);
                    case "BTName":
                        return Check(BTName, false, 32);
                    case "WLANPassword":
                        if (!string.IsNullOrEmpty(WLANPassword) && (WLANPassword.Length < 8 || WLANPassword.Length > 63))
                        {
                            return "Must be 8 to 63 characters.";
                        }
                        return string.Empty;
                    default:
                        return string.Empty;
                }
            }
        }

        public string Error
        {
            get { return string.Empty; }
        }

        private static string Check(string value, bool required, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return required ? "Cannot be empty." : string.Empty;
            }
            return value.Length > maxLength ? string.Format("At most {0} characters.", maxLength) : string.Empty;
        }
    }
}
