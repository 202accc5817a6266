/*
 * Holds one row of device push results for binding: index, serial number, model, a nullable
 * success flag and a status text. Each setter stores the value and raises PropertyChanged through
 * MvvmLight's ViewModelBase only when the new value differs, so assigning the same value again
 * sends no notification.
 */
using GalaSoft.MvvmLight;
using SolvaLia.PlugFrame;
using System;

namespace JALREVAN.Plug.PushAPN.UI.ViewModels
{
    public class APNDeviceViewModel : ViewModelBase
    {
        #region Private Fields

        private int _index;
        private string _serialNumber;
        private string _model;
        /// <summary>
        /// Nullable, so a bound view can tell null apart from true and false; the lifted != in the
        /// setter treats null and false as different, so moving from null to false still raises the
        /// notification.
        /// </summary>
        private bool? _isPushSuccess;
        private string _pushStatus;

        #endregion

        #region Public Properties

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                    RaisePropertyChanged("SerialNumber");
                }
            }
        }

        public string Model
        {
            get { return _model; }
            set
            {
                if (_model != value)
                {
                    _model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        public bool? IsPushSuccess
        {
            get { return _isPushSuccess; }
            set
            {
                if (_isPushSuccess != value)
                {
                    _isPushSuccess = value;
                    RaisePropertyChanged("IsPushSuccess");
                }
            }
        }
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

        #endregion
    }
}
