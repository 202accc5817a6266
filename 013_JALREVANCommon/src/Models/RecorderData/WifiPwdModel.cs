using GalaSoft.MvvmLight;

namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// One Wi-Fi network of a recorder's station (STA) list.
    /// </summary>
    public class WifiPwdModel : ObservableObject
    {
        private int _index;
        private string _ssid;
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

        /// <summary>
        /// Language key of the hint shown in the empty input.
        /// </summary>
        public string WatermarkKey
        {
            get { return _watermarkKey; }
            set { Set(ref _watermarkKey, value); }
        }
    }
}
