using GalaSoft.MvvmLight;

namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// One entry of a recorder's work type list.
    /// </summary>
    public class WorkTypeModel : ObservableObject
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
        /// The entry's text.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { Set(ref _value, value); }
        }
    }
}
