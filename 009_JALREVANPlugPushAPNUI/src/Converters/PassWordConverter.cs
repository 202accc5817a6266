using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace JALREVAN.Plug.PushAPN.UI.Converters
{
    /// <summary>
    /// Masks a bound string with one repeated character. It keeps the last unmasked text in an
    /// instance field, so an instance must not be shared between bindings.
    /// </summary>
    public class PassWordConverter : IValueConverter
    {
        private string realWord = "";
        private char replaceChar = '*';

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (parameter != null)
            {
                string str = parameter.ToString();
                if (!string.IsNullOrEmpty(str))
                {
                    // The first character of a non-empty converter parameter replaces the default
                    // '*' mask character, and it stays in effect for later calls.
                    replaceChar = str.First<char>();
                }
            }

            // A null value keeps the previous text, so the mask length stays the same instead of
            // clearing.
            if (value != null)
            {
                realWord = value.ToString();
            }

            string result = "";
            // The output has one mask character per input character, so "abc" becomes "***".
            for (int i = 0; i < realWord.Length; i++)
            {
                result += replaceChar;
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the text by position: a mask character before the first typed character is
        /// taken from the start of the stored text, one after it from the stored text's end, and
        /// any other character is kept as typed. So "a***" over "xyz" gives "axyz".
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = "";
            if (value != null)
            {
                string strTemp = value.ToString();
                bool typedBefore = false;
                for (int i = 0; i < strTemp.Length; i++)
                {
                    if (strTemp.ElementAt<char>(i) == replaceChar)
                        result += realWord.ElementAt<char>(typedBefore ? realWord.Length - (strTemp.Length - i) : i);
                    else
                    {
                        typedBefore = true;
                        result += strTemp.ElementAt<char>(i);
                    }
                }
            }
            return result;
        }
    }
}
