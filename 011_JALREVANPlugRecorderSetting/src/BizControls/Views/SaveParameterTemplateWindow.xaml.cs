using System.Windows;

namespace JALREVAN.BizControls.Views
{
    /// <summary>
    /// The save-template dialog; SaveParameterViewModel does the work.
    /// </summary>
    public partial class SaveParameterTemplateWindow : Window
    {
        public SaveParameterTemplateWindow()
        {
            InitializeComponent();
        }
    }
}
