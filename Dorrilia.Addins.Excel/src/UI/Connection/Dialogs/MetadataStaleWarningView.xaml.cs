/*
 * Code-behind for the dialog that warns before a refresh when metadata has been removed. The
 * constructor sets the dialog text and attaches the load, close and drag handlers. The dialog
 * reports the user's choice only by dispatching store actions. The window closing and both cancel
 * handlers dispatch HideWarning. Proceeding dispatches HideWarning and then
 * RefreshWithStaleMetadata.
 */
using System.Windows;
using System.Windows.Input;
using Dorrilia.Addins.Excel;
using Dorrilia.Addins.Excel.Connection.Wizard;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Utils;
using DialogHelper = Dorrilia.WPF.UI.Classes.DialogHelper;

namespace Dorrilia.Addins.UI.Connection.Dialogs
{
    public partial class MetadataStaleWarningView
    {
        public MetadataStaleWarningView()
        {
            InitializeComponent();
            Loaded += Window_Loaded;
            Unloaded += Window_Unloaded;
            Closed += Window_Closed;
            MouseLeftButtonDown += WindowMouseLeftButtonDown;

            // Title, Message and Message2 are named elements whose Text is set here instead of in
            // XAML.
            Title.Text = "Refresh Warning";
            Message.Text = "Following Dorrilia metadata have been removed.";
            Message2.Text = "Involved Rows/Columns will be automatically removed from Excel after Refresh.\nChose if you want to proceed with Refresh or if you want to cancel the refresh process";
        }

        public void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.HideWarning());
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.HideWarning());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With an owner the dialog centres over it; without one DialogHelper centres it.
            if (Owner != null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                DialogHelper.Center(this);
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void WindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove throws unless the left button is down, so the handler checks that the
            // button is pressed first.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void CancelPivot_OnClick(object sender, RoutedEventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.HideWarning());
        }

        private void ProceedMetadataStale_OnClick(object sender, RoutedEventArgs e)
        {
            // The warning is hidden first, then the refresh that proceeds despite stale metadata
            // is dispatched.
            Store.Instance.Dispatch(WizardActions.HideWarning());
            Store.Instance.Dispatch(ImportActions.RefreshWithStaleMetadata());
        }
    }
}
