/*
 * Builds the sign-in window in code: a user name box bound to the view model, a password box
 * copied into it by hand, a Log in button bound to the view model's login command, and Cancel. The
 * window closes accepted once the view model reports a non-null user.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dorrilia.Authentication.ViewModels;
using Dorrilia.WPF.UI.Views;

namespace Dorrilia.Authentication.Views
{
    /// <summary>
    /// User name / password sign-in window for BasicAuthentication.Authenticate (which sets a BasicAuthViewModel as DataContext):
    /// closes accepted once the view model holds a user, rejected on Cancel.
    /// </summary>
    public class BasicAuthView : DorriliaWindow, IAuthenticationView
    {
        public BasicAuthView()
        {
            Title = "Log in";
            SizeToContent = SizeToContent.WidthAndHeight;
            var userName = new TextBox { MinWidth = 240 };
            // PropertyChanged writes every keystroke into Username, so the login command sees the
            // text without waiting for the box to lose focus.
            userName.SetBinding(TextBox.TextProperty, new Binding(nameof(BasicAuthViewModel.Username)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            var password = new PasswordBox();
            // PasswordBox.Password is not a bindable property, so each change is copied into the
            // view model whenever one is set.
            password.PasswordChanged += (s, e) => { if (DataContext is BasicAuthViewModel vm) vm.Password = password.Password; };
            var login = new Button { Content = "Log in", IsDefault = true };
            login.SetBinding(Button.CommandProperty, new Binding(nameof(BasicAuthViewModel.AttemptLoginCommand)));
            var cancel = new Button { Content = "Cancel", IsCancel = true };
            cancel.Click += (s, e) => DialogResult = false;
            var panel = new StackPanel { Margin = new Thickness(12) };
            foreach (UIElement element in new UIElement[] { new Label { Content = "User name" }, userName, new Label { Content = "Password" }, password, login, cancel })
            {
                panel.Children.Add(element);
            }
            Content = panel;
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is BasicAuthViewModel vm)
                {
                    // A handler is added for each view model assigned, and a null user leaves the
                    // window open for another attempt.
                    vm.OnUserValueSet += sender => { if (vm.User != null) DialogResult = true; };
                }
            };
        }
    }
}
