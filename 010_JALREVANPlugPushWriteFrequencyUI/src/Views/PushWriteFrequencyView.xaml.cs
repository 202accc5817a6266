using System.Windows.Controls;

namespace JALREVAN.Plug.PushWriteFrequency.UI.Views
{
    /// <summary>
    /// The Push Write Frequency screen (PushWriteFrequencyMainMenu.FrmType); its DataContext is the
    /// locator's PushWriteFrequencyViewModel.
    /// </summary>
    public partial class PushWriteFrequencyView : UserControl
    {
        public PushWriteFrequencyView()
        {
            InitializeComponent();
        }
    }
}
