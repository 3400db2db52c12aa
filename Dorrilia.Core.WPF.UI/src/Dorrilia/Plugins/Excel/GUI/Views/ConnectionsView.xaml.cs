namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    /// The connections list of the remap dialog; DataContext is a ConnectionsDialogViewModel.
    /// </summary>
    public partial class ConnectionsView
    {
        public ConnectionsView()
        {
            InitializeComponent();
        }
    }
}
