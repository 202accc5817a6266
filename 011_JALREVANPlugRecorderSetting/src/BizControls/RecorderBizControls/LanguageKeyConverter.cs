using System;
using System.Globalization;
using System.Windows.Data;
using JALREVAN.Language.LanguageHelper;

namespace JALREVAN.BizControls.RecorderBizControls
{
    /// <summary>
    /// Shows a value whose text is a language key (such as a UserWriteStatus name) in the current
    /// language.
    /// </summary>
    public class LanguageKeyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? string.Empty : LanguageReader.GetValue(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
