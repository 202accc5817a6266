using GalaSoft.MvvmLight;

namespace JALREVAN.Common.Models.Param
{
    /// <summary>
    /// One choice of a multi-select parameter.
    /// </summary>
    public class UIMultiRangeValue : ObservableObject
    {
        private string _value;
        private bool _isSelected;

        /// <summary>
        /// The value stored on the recorder.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { Set(ref _value, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }
    }
}
