/*
 * Code-behind for a login page that mirrors the store's login state into its controls and turns
 * user actions into dispatched store actions. After the page loads it subscribes to the login
 * selector, and Apply restyles and enables controls on the UI thread. Unloading disposes that
 * subscription. Running the Login command first syncs the typed username through Email, then
 * dispatches a login with the password. Cancel dispatches a cancel and then hides authentication.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dorrilia.Addins.Excel;
using Dorrilia.Addins.Excel.Authentication.Actions;
using FenmeLia;
using Dorrilia.Addins.Excel.Properties;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.UI.Components;

namespace FenmeLia
{
    public partial class LoginView
    {
        private IDisposable _subscription;
        private string _email;

        public LoginView()
        {
            InitializeComponent();
            // The subscription is created on Loaded rather than in the constructor and is released
            // in Page_Unloaded.
            Loaded += delegate { _subscription = Store.Instance.Select(state => LoginSelectors.LoginSelector(state)).Subscribe(Apply); };

            // Bindings in the view resolve against the page's own properties.
            DataContext = this;

            FocusManager.SetFocusedElement(this, Username);
        }

        public void Apply(LoginModel model)
        {
            // Invoke runs the updates on the UI thread and blocks the calling thread until they
            // finish, whatever thread the store notifies on.
            this.Dispatcher.Invoke(() =>
            {
                Title.Content = model.Title;
                Username.Text = model.Username;

                // When Failed is set, the error variants of the styles are chosen. FindResource
                // throws if a key is not found.
                Title.Style = FindResource(model.Failed ? "DorriliaTitleLabelError" : "DorriliaTitleLabel") as Style;
                Username.Style = FindResource(model.Failed ? "DorriliaTextBoxError" : "DorriliaTextBox") as Style;
                Password.Style = FindResource(model.Failed ? "DorriliaPasswordBoxError" : "DorriliaPasswordBox") as Style;

                // While a request is in flight, every input is disabled and OK shows a spinner.
                // When the request ends, the controls are enabled again and OK shows the "Log In"
                // text.
                Username.IsEnabled = !model.Request;
                Password.IsEnabled = !model.Request;
                Ok.IsEnabled = !model.Request;
                Ok.Content = model.Request ? new SwirlSpinner() : (object)"Log In";
                Cancel.IsEnabled = !model.Request;
                Error.Visibility = model.Failed ? Visibility.Visible : Visibility.Hidden;
            });
        }

        public string Email
        {
            get { return _email; }
            set 
            {
                _email = value;

                // Dispatches only when the store's username differs, so assigning an unchanged
                // value adds no redundant UpdateUsername action.
                if (Store.Instance.GetState().Authentication.Login.Username != _email)
                {
                    Store.Instance.Dispatch(LoginActions.UpdateUsername(_email));
                }
            }
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Store.Instance.Dispatch(AuthenticationActions.Cancel());

            Store.Instance.Dispatch(AuthenticationActions.HideAuthenticate());
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _subscription.Dispose();
        }

        private void Forgot_Click(object sender, RoutedEventArgs e)
        {
            // The forgot-password address comes from a resource format string filled with a base
            // address. Marking the event handled stops it from routing further.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(string.Format(Resources.URL_ForgotPassword, "https://app.example")));
            e.Handled = true;
        }

        private void CommandBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Login is enabled only when nothing in the sender's logical tree has a validation
            // error and Email is not blank.
            e.CanExecute = IsValid(sender as DependencyObject) && !string.IsNullOrWhiteSpace(Email);
        }

        // Validate all dependency objects in a window
        private bool IsValid(DependencyObject obj)
        {
            // Checks depth-first and stops at the first error. A leaf has no children, so All over
            // an empty set returns true.
            return !Validation.GetHasError(obj) &&
                  LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(IsValid);
        }

        private void CommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The username is synced first, which dispatches UpdateUsername, so the store holds it
            // before the Login action is dispatched.
            if (!Email.Equals(Username.Text))
            {
                Email = Username.Text;
            }

            Store.Instance.Dispatch(LoginActions.Login(Password.Password));
        }

        private void Password_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // An empty password has nothing to select.
            if (string.IsNullOrEmpty(Password.Password))
            {
                return;
            }

            // Selection is delayed on a pool thread and then posted back to the dispatcher, so
            // SelectAll runs as a later UI operation instead of inside the GotFocus handler.
            ThreadPool.QueueUserWorkItem(state => { SelectPassword(); });
        }

        private delegate void SimpleDelegate();

        private void SelectPassword()
        {
            Thread.Sleep(10);

            Password.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
             new SimpleDelegate(() =>
             {
                 Password.SelectAll();
             })
            );
        }
    }
}
