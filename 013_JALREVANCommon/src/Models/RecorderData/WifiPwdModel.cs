using System.ComponentModel;
using GalaSoft.MvvmLight;

namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// One Wi-Fi network of a recorder's station (STA) list.
    /// </summary>
    public class WifiPwdModel : ObservableObject, IDataErrorInfo
    {
        private int _index;
        private string _ssid;
        private string _password;
        private string _watermarkKey;

        /// <summary>
        /// Place in the list, from 1.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set { Set(ref _index, value); }
        }

        public string SSId
        {
            get { return _ssid; }
            set { Set(ref _ssid, value); }
        }

        public string Password
        {
            get { return _password; }
            set { Set(ref _password, value); }
        }

        /// <summary>
        /// Language key of the hint shown in the empty input.
        /// </summary>
        public string WatermarkKey
        {
            get { return _watermarkKey; }
            set { Set(ref _watermarkKey, value); }
        }

        /// <summary>
        /// An SSID has at most 32 characters; a password is empty (open network) or 8 to 63
        /// characters.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "SSId" && (SSId ?? string.Empty).Length > 32)
                {
                    return "At most 32 characters.";
                }
                int length = (Password ?? string.Empty).Length;
                if (columnName == "Password" && length > 0 && (length < 8 || length > 63))
                {
                    return "Must be 8 to 63 characters.";
                }
                return string.Empty;
            }
        }

        public string Error
        {
            get { return string.Empty; }
        }
    }
}
