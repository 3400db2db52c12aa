namespace Dorrilia.Core.WPF.UI.Views
{
    /// <summary>
    /// The message and progress dialog; DataContext is a DialogViewModel.
    /// </summary>
    public partial class DialogView
    {
        public DialogView()
        {
            InitializeComponent();
        }
    }
}
