// Stand-in for the outside Xceed.Wpf.Toolkit DateTimePicker: a text box that shows a date and time
// and takes one typed in the current culture's format.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Shows <see cref="Value"/> as text; a typed date and time is taken on Enter or when the box
    /// loses focus. Text that does not parse puts the current value back.
    /// </summary>
    public class DateTimePicker : UserControl
    {
        /// <summary>
        /// Dependency property for the Value; binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        private readonly TextBox _textBox = new TextBox();

        public DateTimePicker()
        {
            _textBox.LostKeyboardFocus += (s, e) => Commit();
            _textBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    Commit();
                }
            };
            Content = _textBox;
        }

        /// <summary>
        /// Gets or sets the date and time shown; null shows an empty box.
        /// </summary>
        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePicker)d;
            // A value moving on while the user types does not overwrite the text being edited.
            if (!picker._textBox.IsKeyboardFocused)
            {
                picker.ShowValue();
            }
        }

        private void ShowValue()
        {
            _textBox.Text = Value.HasValue ? Value.Value.ToString("G", Culture) : string.Empty;
        }

        private void Commit()
        {
            DateTime typed;
            if (DateTime.TryParse(_textBox.Text, Culture, DateTimeStyles.None, out typed))
            {
                Value = typed;
            }
            ShowValue();
        }

        private CultureInfo Culture
        {
            get { return Language.GetSpecificCulture(); }
        }
    }
}
