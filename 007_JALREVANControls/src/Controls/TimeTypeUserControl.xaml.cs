/*
 * Shows a time that ticks once per second. A System.Timers.Timer raises OnTimedEvent on a pool
 * thread, and the handler marshals onto the application dispatcher to either copy the clock into
 * Value or add one second to it. The same tick keeps the control's Language matched to the current
 * thread culture, so culture-dependent formatting follows a change within about a second.
 */
using Xceed.Wpf.Toolkit;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace JALREVAN.Controls.Controls
{
    /// <summary>
    /// Interaction logic for TimeTypeUserControl.xaml
    /// </summary>

    public partial class TimeTypeUserControl : UserControl
    {
        public static readonly DependencyProperty IsAutoSetTimeProperty = DependencyProperty.Register("IsAutoSetTime", typeof(bool), typeof(TimeTypeUserControl), new PropertyMetadata());
        public static readonly DependencyProperty DefaultValueProperty = DependencyProperty.Register("DefaultValue", typeof(DateTime), typeof(TimeTypeUserControl), new PropertyMetadata());
        public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register("Value", typeof(DateTime), typeof(TimeTypeUserControl), new PropertyMetadata());
        /// <summary>
        /// Fires every 1000 ms. Its Elapsed handler runs off the UI thread, which is why
        /// OnTimedEvent goes through the dispatcher before touching dependency properties.
        /// </summary>
        private Timer aTimer = new Timer();
        private string currentCultrue = "";

        public TimeTypeUserControl()
        {
            InitializeComponent();
            aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            aTimer.Interval = 1000;
            aTimer.Start();
            // Off the screen the timer stops, so it no longer keeps the control alive; back on the
            // screen it runs again.
            Loaded += (sender, e) => aTimer.Start();
            Unloaded += (sender, e) => aTimer.Stop();
        }

        public bool IsAutoSetTime
        {
            get
            {
                return (bool)GetValue(IsAutoSetTimeProperty);
            }
            set
            {
                SetValue(IsAutoSetTimeProperty, value);
                // Only assignments through this wrapper copy the clock at once. A binding or a
                // direct SetValue skips it, so Value then waits for the next tick.
                if (value)
                {
                    this.Value = DateTime.Now;
                }
            }
        }

        public DateTime DefaultValue
        {
            get
            {
                return (DateTime)GetValue(DefaultValueProperty);
            }
            set
            {
                SetValue(DefaultValueProperty, value);
            }
        }

        public DateTime Value
        {
            get
            {
                return (DateTime)GetValue(DateTimeProperty);
            }
            set
            {
                SetValue(DateTimeProperty, value);
            }
        }


        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke((System.Action)(() =>
            {
                // With auto set off, Value runs as a free clock from whatever it holds, so
                // 10:00:00 becomes 10:00:01. An unset Value starts from default(DateTime).
                if (IsAutoSetTime) this.Value = DateTime.Now;
                else this.Value = this.Value.AddSeconds(1);

                var tmpculture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                // Comparing culture names means Language is reassigned only when the culture
                // actually changes, not on every tick.
                if (this.currentCultrue != tmpculture)
                {
                    this.currentCultrue = tmpculture;
                    this.Language = XmlLanguage.GetLanguage(this.currentCultrue);
                }
            }));

        }

    }
}
