using GalaSoft.MvvmLight;

namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// One line of a recorder's text overlay list.
    /// </summary>
    public class MultiTextModel : ObservableObject
    {
        private int _index;
        private string _value;

        /// <summary>
        /// Place in the list, from 1.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set { Set(ref _index, value); }
        }

        /// <summary>
        /// The line's text.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { Set(ref _value, value); }
        }
    }
}
