namespace Dorrilia.Core.WPF.UI.Controls
{
    /// <summary>
    /// Dialog frame: the view model's Title above the content and its Commands as buttons below.
    /// </summary>
    public partial class DialogContentControl
    {
        public DialogContentControl()
        {
            InitializeComponent();
        }
    }
}
