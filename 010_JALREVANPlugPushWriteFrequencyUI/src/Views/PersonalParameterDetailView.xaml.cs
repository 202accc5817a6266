using System.Windows;

namespace JALREVAN.Plug.PushWriteFrequency.UI.Views
{
    /// <summary>
    /// The officer list imported for Push Write Frequency, page by page; its DataContext is the
    /// locator's PersonalParameterDetailViewModel. PushWriteFrequencyViewModel sets its Title,
    /// hooks Closed and shows it.
    /// </summary>
    public partial class PersonalParameterDetailView : Window
    {
        public PersonalParameterDetailView()
        {
            InitializeComponent();
        }
    }
}
