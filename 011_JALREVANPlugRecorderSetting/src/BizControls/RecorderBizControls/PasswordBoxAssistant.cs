/*
 * Keeps a PasswordBox's text and a bindable attached property in step in both directions. Setting
 * Attach to true subscribes to PasswordChanged, so each keystroke copies the box's text into
 * BoundPassword and on to its binding source. A new BoundPassword from the source is written into
 * the box only when it differs from what the box holds, which ends the round trip after one pass.
 */
using System.Windows;
using System.Windows.Controls;

namespace JALREVAN.BizControls.RecorderBizControls
{
    /// <summary>
    /// Lets a PasswordBox's text be bound (PasswordBox.Password is no dependency property): set
    /// Attach to true and bind BoundPassword.
    /// </summary>
    public static class PasswordBoxAssistant
    {
        /// <summary>
        /// BindsTwoWayByDefault sends typed text back to the source without Mode=TwoWay in the
        /// binding; an unset value reads as an empty string.
        /// </summary>
        public static readonly DependencyProperty BoundPasswordProperty =
            DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxAssistant),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBoundPasswordChanged));

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordBoxAssistant),
                new PropertyMetadata(false, OnAttachChanged));

        public static string GetBoundPassword(DependencyObject d)
        {
            return (string)d.GetValue(BoundPasswordProperty);
        }

        public static void SetBoundPassword(DependencyObject d, string value)
        {
            d.SetValue(BoundPasswordProperty, value);
        }

        public static bool GetAttach(DependencyObject d)
        {
            return (bool)d.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject d, bool value)
        {
            d.SetValue(AttachProperty, value);
        }

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;
            // A null from the binding source clears the box.
            var text = (string)e.NewValue ?? string.Empty;
            // Typing sets BoundPassword from the box; writing the same text back would move the
            // caret to the start.
            if (box != null && box.Password != text)
            {
                box.Password = text;
            }
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;
            if (box == null)
            {
                return;
            }
            // Removing the handler before adding it keeps a repeated true from subscribing twice,
            // and a false leaves the box with no handler.
            box.PasswordChanged -= OnPasswordChanged;
            if ((bool)e.NewValue)
            {
                box.PasswordChanged += OnPasswordChanged;
            }
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            // This set runs OnBoundPasswordChanged, which sees the same text and leaves the box
            // and its caret untouched.
            SetBoundPassword(box, box.Password);
        }
    }
}
