using System.ComponentModel;
using System.Text.RegularExpressions;
using GALTANEX.DeviceService.Model;

namespace JALREVAN.Common.Models.Param
{
    /// <summary>
    /// A parameter typed in (a text, a number or a password), checked against the template's
    /// value type, regular expression and length.
    /// </summary>
    public class InputParamModel : ParamModel, IDataErrorInfo
    {
        internal InputParamModel(ParamItem item, UIControlType uiControlType)
            : base(item, uiControlType)
        {
            WaterMarkKey = string.Empty;
        }

        /// <summary>
        /// Language key of the hint shown in the empty input.
        /// </summary>
        public string WaterMarkKey { get; private set; }

        public string this[string columnName]
        {
            get
            {
                var item = (ParamItem)Param;
                string value = ParamValue ?? string.Empty;
                if (columnName != "ParamValue")
                {
                    return string.Empty;
                }
                if (item.ValueType == ValueType.Int && !int.TryParse(value, out int number))
                {
                    return "Must be a whole number.";
                }
                if (item.ValueType != ValueType.Int && item.DataLength > 0 && value.Length > item.DataLength)
                {
                    return string.Format("At most {0} characters.", item.DataLength);
                }
                if (!string.IsNullOrEmpty(item.RegexPattern) && !Regex.IsMatch(value, item.RegexPattern))
                {
                    return "Invalid format.";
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
