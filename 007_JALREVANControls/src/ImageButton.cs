using System.Windows;
using System.Windows.Controls;

namespace JALREVAN.Controls
{
    /// <summary>
    /// Button subclass that carries four icon strings, one each for the normal, mouse-over, pressed
    /// and disabled states. All four default to null until set.
    /// </summary>
    public class ImageButton : Button
    {
        public ImageButton()
        {
            // Points the default style lookup at this type. Without it the control inherits
            // Button's style key and gets the plain Button look, with nothing reading the icon
            // properties.
            DefaultStyleKey = typeof(ImageButton);
        }


        /// <summary>
        ///     Gets or sets the Icon of the button.
        /// </summary>
        public string Icon
        {
            // The getter reads straight from the dependency property, so values set by bindings,
            // styles or XAML show up here too.
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        ///     Dependency property for the Icon.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(string),
            typeof(ImageButton), new PropertyMetadata(null));



        /// <summary>
        ///     Gets or sets the Icon of the button when the mouse is over it.
        /// </summary>
        public string MouseOverIcon
        {
            get { return (string)GetValue(MouseOverIconProperty); }
            set { SetValue(MouseOverIconProperty, value); }
        }

        /// <summary>
        ///     Dependency property for the MouseOverIcon.
        /// </summary>
        public static readonly DependencyProperty MouseOverIconProperty =
            DependencyProperty.Register("MouseOverIcon", typeof(string),
            typeof(ImageButton), new PropertyMetadata(null));



        /// <summary>
        ///     Gets or sets the Icon of the button when it has been pressed.
        /// </summary>
        public string PressedIcon
        {
            get { return (string)GetValue(PressedIconProperty); }
            set { SetValue(PressedIconProperty, value); }
        }

        /// <summary>
        ///     Dependency property for the PressedIcon.
        /// </summary>
        public static readonly DependencyProperty PressedIconProperty =
            DependencyProperty.Register("PressedIcon", typeof(string),
            typeof(ImageButton), new PropertyMetadata(null));



        /// <summary>
        ///     Gets or sets the Icon of the button when it has been disabled.
        /// </summary>
        public string DisabledIcon
        {
            get { return (string)GetValue(DisabledIconProperty); }
            set { SetValue(DisabledIconProperty, value); }
        }

        /// <summary>
        ///     Dependency property for the DisabledIcon.
        /// </summary>
        public static readonly DependencyProperty DisabledIconProperty =
            DependencyProperty.Register("DisabledIcon", typeof(string),
            typeof(ImageButton), new PropertyMetadata(null));
    }
}
