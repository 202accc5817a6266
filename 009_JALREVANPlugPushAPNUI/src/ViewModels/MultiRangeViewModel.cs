/*
 * Holds one selectable option with display text, a value kept as a string, a selection flag and an
 * enabled flag; ApnInfoViewModel fills a collection of these as bearer choices and reads or sets
 * their selections. Setters raise PropertyChanged only on a real change, and a change of
 * IsSelected also calls the ChangeValue callback.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace JALREVAN.Plug.PushAPN.UI.ViewModels
{
    public class MultiRangeViewModel : ViewModelBase
    {
        #region Action

        /// <summary>
        /// A public field, so callers assign or combine handlers directly; it runs synchronously
        /// inside the IsSelected setter, after the property notification.
        /// </summary>
        public Action ChangeValue;

        #endregion

        #region Private fields

        private string _text;
        private bool _isSelected;
        private string _value;
        private bool _isEnabled = true;

        #endregion


        #region Public Properties

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                    if (ChangeValue != null)
                        ChangeValue();
                }
            }
        }
        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }
        #endregion
    }
}
