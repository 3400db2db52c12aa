/*
 * Code-behind for a login dialog bound to a basic-authentication view model. When the data context
 * is set, the view copies the stored password into the password box, because PasswordBox.Password
 * is not bindable. It then subscribes to the view model's user-set event and focuses whichever
 * field still needs input. Password edits are pushed back to the view model, and the dialog closes
 * with true once that event fires with a user present. The reset-password link is handed to the
 * view model, while cursor and positioning handling match the other dialogs.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

using Dorrilia.WPF.UI.Classes;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Authentication.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    [ExcludeFromCodeCoverage]
    public partial class LoginView : Window
    {
        private BasicAuthViewModel _vm;

        public LoginView()
        {
            InitializeComponent();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ( e.ButtonState == MouseButtonState.Pressed )
            {
                DragMove();
            }
        }

        private void AttemptLogin_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Without the expected view model the click is ignored and the event is left
            // unhandled.
            if ( !(DataContext is BasicAuthViewModel vm) )
                return;

            vm.LaunchResetPassword();
            // Marking the event handled stops it from routing further.
            e.Handled = true;
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _vm = DataContext as BasicAuthViewModel;
            if ( _vm == null )
                return;

            tbPassword.Password = _vm.Password;
            _vm.OnUserValueSet += _vm_OnUserValueSet;

            // If no username is known, focus goes to the username box; otherwise it goes to the
            // password box so the user can type straight away.
            if ( string.IsNullOrEmpty(_vm.Username) )
            {
                tbUsername.Focus();
            }
            else
            {
                tbPassword.Focus();
            }
        }

        private void _vm_OnUserValueSet(object sender)
        {
            if ( _vm == null )
                return;

            // The event by itself does not close the dialog; only a non-null User sets
            // DialogResult to true.
            if ( _vm.User != null )
            {
                DialogResult = true;
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if ( _vm == null )
                return;

            // e.Source identifies the PasswordBox that raised the change, and any other source is
            // ignored.
            if ( !(e.Source is PasswordBox pb) )
                return;

            // This is the only path from the password box back to the view model.
            _vm.Password = pb.Password;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;

            if ( Owner != null )
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                DialogHelper.Center(this);
            }
        }

        private void Button_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = _vm != null && _vm.IsBusy ? Cursors.AppStarting : Cursors.Arrow;
        }

        private void Button_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = _vm != null && _vm.IsBusy ? Cursors.Wait : Cursors.Arrow;
        }
    }
}
