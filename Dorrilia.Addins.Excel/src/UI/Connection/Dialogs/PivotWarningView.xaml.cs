/*
 * Code-behind for the confirmation dialog shown before a pivot. It sets fixed texts, lets the user
 * drag the window with the left mouse button and talks to the store only through actions. Closing
 * the window or either cancel handler dispatches HideWarning. Proceeding dispatches HideWarning
 * followed by FinishPivoted.
 */
using System.Windows;
using System.Windows.Input;
using Dorrilia.Addins.Excel;
using Dorrilia.Addins.Excel.Connection.Wizard;
using Dorrilia.Addins.Excel.Utils;
using DialogHelper = Dorrilia.WPF.UI.Classes.DialogHelper;

namespace Dorrilia.Addins.UI.Connection.Dialogs
{
    public partial class PivotWarningView
    {
        public PivotWarningView()
        {
            InitializeComponent();
            Unloaded += Window_Unloaded;
            Closed += Window_Closed;
            MouseLeftButtonDown += WindowMouseLeftButtonDown;

            Title.Text = "Important";
            Message.Text = "Pivoting dimensions will remove any custom formatting that has been applied.";
            Message2.Text = "Click 'Proceed' to apply Pivot";
        }

        public void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.HideWarning());
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.HideWarning());
        }

        /// <summary>
        /// Centres over the owner when one is set, otherwise on screen through DialogHelper.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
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
            // DragMove throws unless the left button is down, so the handler checks that first.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void CancelPivot_OnClick(object sender, RoutedEventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.HideWarning());
        }

        private void ProceedPivot_OnClick(object sender, RoutedEventArgs e)
        {
            // The warning is hidden before the wizard is told to finish with the pivoted layout.
            Store.Instance.Dispatch(WizardActions.HideWarning());
            Store.Instance.Dispatch(WizardActions.FinishPivoted());
        }
    }
}
