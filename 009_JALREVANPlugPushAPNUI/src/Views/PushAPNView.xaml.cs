/*
 * Code-behind for the main view. It numbers the rows of both data grids and registers
 * EditApnDialog with WindowHelper under the key "EditApnDialog". On any bool message with token
 * 19, it asks WPF to re-check command states.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace JALREVAN.Plug.PushAPN.UI.Views
{
    /// <summary>
    /// PushAPNView.xaml 的交互逻辑
    /// </summary>
    public partial class PushAPNView : UserControl
    {
        private const int RefreshCommandStateToken = 19;

        public PushAPNView()
        {
            InitializeComponent();
            APNInfoListDataGrid.LoadingRow += OnLoadingRow;
            DeviceListDataGrid.LoadingRow += OnLoadingRow;
            WindowHelper.Register<EditApnDialog>("EditApnDialog");
            Messenger.Default.Register<bool>(this, RefreshCommandStateToken, (e) =>
             {
                 // The message value is ignored. InvalidateRequerySuggested makes bound commands
                 // query CanExecute again.
                 CommandManager.InvalidateRequerySuggested();
             });
        }

        void OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row gets header 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
