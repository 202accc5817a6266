/*
 * A user control that declares only a bindable Text (default empty) and MaxLength (default -1)
 * with no change callbacks, so any display or use of these values comes from the content or
 * template given to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace JALREVAN.Controls.Controls
{

    /// <summary>
    /// 登录用的密码输入框。  
    /// </summary>
    public class PasswordControl : UserControl
    {
        /// <summary>
        /// 初始化PasswordControl实体对象
        /// </summary>
        public PasswordControl()
        {
        }

        #region  属性
        /// <summary>
        /// Text 
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(PasswordControl), new PropertyMetadata(""));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// 文本框最大长度
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(PasswordControl), new PropertyMetadata(-1));
        /// <summary>
        /// The default of -1 is not checked or applied anywhere in this class.
        /// </summary>
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        #endregion
    }
}
