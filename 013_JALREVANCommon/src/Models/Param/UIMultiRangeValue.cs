using GalaSoft.MvvmLight;

namespace JALREVAN.Common.Models.Param
{
    /// <summary>
    /// One choice of a parameter with a range of values (a list or multi-select parameter).
    /// </summary>
    public class UIMultiRangeValue : ObservableObject
    {
        private string _value;
        private string _text;
        private bool _isSelected;

        /// <summary>
        /// The value stored on the recorder.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { Set(ref _value, value); }
        }

        /// <summary>
        /// The text shown for the choice.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { Set(ref _text, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }
    }
}
