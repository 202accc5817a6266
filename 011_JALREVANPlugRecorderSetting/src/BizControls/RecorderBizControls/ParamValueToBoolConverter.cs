using System;
using System.Globalization;
using System.Windows.Data;

namespace JALREVAN.BizControls.RecorderBizControls
{
    /// <summary>
    /// Shows an on/off parameter value in a check box: "1" is on, anything else off; on is
    /// written back as "1", off as "0".
    /// </summary>
    public class ParamValueToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "1".Equals(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? "1" : "0";
        }
    }
}
