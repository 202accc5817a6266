/*
 * A loading overlay whose visibility follows AllowShow after a delay of ShowTime milliseconds, and
 * whose tip text follows LoadTips. The delay runs in a background task that sleeps and then passes
 * the visibility change back through the control's Dispatcher, so the UI thread is not blocked
 * during the wait. Each AllowShow change schedules its own delayed show or hide. A ShowTime change
 * schedules a delayed show that takes effect only if AllowShow is still true when the delay ends.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


namespace JALREVAN.Controls
{
    public partial class Loading : UserControl
    {
        /// <summary>
        /// 初始化一个新的<see cref="Loading"/>类的实例.
        /// </summary>
        public Loading()
        {
            // Loads the XAML, which provides the textTip element that the LoadTips callback writes
            // to.
            this.InitializeComponent();
        }

        private void ShowByTime()
        {
            // ShowTime is read here on the UI thread, because a dependency property can only be
            // read on the thread that owns the object; the task uses this copy.
            var showTime = ShowTime;
            Task.Factory.StartNew(() =>
               {
                   if (showTime > 0)
                   {
                       // The delay is in milliseconds; zero or a negative value skips the wait.
                       Thread.Sleep(showTime);
                   }
                   this.Dispatcher.Invoke(() =>
                   {
                       // AllowShow is checked after the delay, on the UI thread, so a false set
                       // during the wait keeps the overlay hidden. This path only ever shows the
                       // control and never hides it.
                       if (AllowShow)
                       {
                           this.Visibility = Visibility.Visible;
                       }

                   });
               });
        }

        /// <summary>
        /// 是否显示遮罩层
        /// </summary>
        public bool AllowShow
        {
            get { return (bool)GetValue(AllowShowProperty); }
            set { SetValue(AllowShowProperty, value); }
        }
        /// <summary>
        /// 显示时间
        /// </summary>
        public int ShowTime
        {
            // The metadata gives no default, so this reads as 0, meaning no delay, until it is
            // set.
            get { return (int)GetValue(ShowTimeProperty); }
            set { SetValue(ShowTimeProperty, value); }
        }

        /// <summary>
        /// 显示文本
        /// </summary>
        public string LoadTips
        {
            get { return (string)GetValue(LoadTipsProperty); }
            set { SetValue(LoadTipsProperty, value); }
        }

        /// <summary>
        /// 标识<see cref="LoadTips" /> 显示文本  依赖属性.
        /// </summary>
        public static readonly DependencyProperty LoadTipsProperty = DependencyProperty.Register("LoadTips", typeof(string), typeof(Loading), new PropertyMetadata("Loading...", new PropertyChangedCallback(OnLoadTipsPropertyChanged)));


        /// <summary>
        /// 标识<see cref="ShowTime" />延时版定时器  依赖属性.
        /// </summary>
        public static readonly DependencyProperty ShowTimeProperty = DependencyProperty.Register("ShowTime", typeof(int), typeof(Loading), new PropertyMetadata(new PropertyChangedCallback(OnShowTimePropertyChanged)));


        private static void OnShowTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mcTimer = d as Loading;
            if (mcTimer == null)
            {
                return;

            }
            // A new ShowTime value starts a delayed show that uses that value as the wait.
            mcTimer.ShowByTime();
        }

        /// <summary>
        /// LoadTips属性改变
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnLoadTipsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mcTimer = d as Loading;
            if (mcTimer == null)
            {
                return;
            }
            // The new text is written straight into the textTip element.
            mcTimer.textTip.Text = e.NewValue as string;
        }

        /// <summary>
        /// 标识<see cref="AllowShow" /> 依赖属性.
        /// </summary>
        public static readonly DependencyProperty AllowShowProperty = DependencyProperty.Register("AllowShow", typeof(bool), typeof(Loading), new PropertyMetadata(false, new PropertyChangedCallback(OnAllowShowPropertyChanged)));


        /// <summary>
        /// Shows the tip是否改变事件.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The e.</param>
        private static void OnAllowShowPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ld = d as Loading;
            if (ld == null)
            {
                return;
            }
            // The dispatcher and the delay are captured on the calling thread so the task reads no
            // dependency property. For example, with ShowTime 500 and AllowShow set to true, the
            // overlay appears about half a second later.
            var dispatcher = ld.Dispatcher;
            var showTime = ld.ShowTime;
            Task.Factory.StartNew(() =>
               {
                   if (showTime > 0)
                   {
                       Thread.Sleep(showTime);
                   }
                   // The visibility applied comes from this change's e.NewValue, not from the
                   // current AllowShow. Invoke blocks the task until the UI thread has applied it.
                   dispatcher.Invoke(() => ld.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed);
               });
        }

        /// <summary>
        /// Whethers the show allow show.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="baseValue">The base value.</param>
        /// <returns></returns>
        private static object AllowShowCoerceValueCallBack(DependencyObject d, object baseValue)
        {
            if (baseValue != null)
            {
               var loading = d as Loading;
                if (loading == null)
                {
                    return baseValue;
                }
                if ((bool)baseValue)
                {
                    loading.Visibility = Visibility.Visible;
                }
                else
                {
                    loading.Visibility = Visibility.Collapsed;
                }
            }
            return baseValue;
        }
        /// <summary>
        /// 强制立马更改 loading提示的文字
        /// </summary>
        /// <param name="d"></param>
        /// <param name="baseValue"></param>
        /// <returns></returns>
        private static object LoadTipsCoerceValueCallBack(DependencyObject d, object baseValue)
        {
            if (baseValue != null)
            {
                Loading mcTimer = d as Loading;
                mcTimer.textTip.Text = baseValue.ToString();
            }
            return baseValue;
        }

    }
}
