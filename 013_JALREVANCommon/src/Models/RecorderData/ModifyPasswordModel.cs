using System.Collections.Generic;
using System.ComponentModel;
using GalaSoft.MvvmLight;

namespace JALREVAN.Common.Models.RecorderData
{
    /// <summary>
    /// The fields of the change-password dialog for one account ("Admin" or "User"). Errors are
    /// found by Validate and stay until the next Validate or ClearError.
    /// </summary>
    public class ModifyPasswordModel : ObservableObject, IDataErrorInfo
    {
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        private string _userName;
        private string _oldPassword;
        private string _newPassword;
        private string _affirmPassword;

        public string UserName
        {
            get { return _userName; }
            set { Set(ref _userName, value); }
        }

        public string OldPassword
        {
            get { return _oldPassword; }
            set { Set(ref _oldPassword, value); }
        }

        public string NewPassword
        {
            get { return _newPassword; }
            set { Set(ref _newPassword, value); }
        }

        /// <summary>
        /// The new password typed a second time.
        /// </summary>
        public string AffirmPassword
        {
            get { return _affirmPassword; }
            set { Set(ref _affirmPassword, value); }
        }

        /// <summary>
        /// Checks the fields: the new password is required and the confirmation must equal it (the
        /// old password is checked by the recorder). Returns true when there is no error.
        /// </summary>
        public bool Validate()
        {
            _errors.Clear();
            if (string.IsNullOrEmpty(NewPassword))
            {
                _errors["NewPassword"] = "Cannot be empty.";
            }
            if (AffirmPassword != NewPassword)
            {
                _errors["AffirmPassword"] = "Does not match the new password.";
            }
            RaiseErrorsChanged();
            return _errors.Count == 0;
        }

        /// <summary>
        /// Drops the errors found by the last Validate.
        /// </summary>
        public void ClearError()
        {
            _errors.Clear();
            RaiseErrorsChanged();
        }

        public string this[string columnName]
        {
            get
            {
                string error;
                return _errors.TryGetValue(columnName, out error) ? error : string.Empty;
            }
        }

        public string Error
        {
            get { return string.Join(" ", _errors.Values); }
        }

        private void RaiseErrorsChanged()
        {
            // Bindings ask the indexer again when their property is reported changed.
            RaisePropertyChanged("NewPassword");
            RaisePropertyChanged("AffirmPassword");
        }
    }
}
