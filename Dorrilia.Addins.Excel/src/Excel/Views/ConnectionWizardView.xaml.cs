/*
 * Runs the connection wizard as one shared dialog window: Instance creates it on demand, Finish
 * closes it with a true result only after the view model validates the connection, CloseIfOpen
 * cancels it through its dispatcher, and OnClosed drops the shared reference so the next Instance
 * call builds a new window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Addins.Excel.ViewModels;

namespace Dorrilia.Addins.Excel.Views
{
    public partial class ConnectionWizardView : Window
    {
        private static ConnectionWizardView _instance;

        public static ConnectionWizardView Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConnectionWizardView();
                }

                return _instance;
            }
        }

        public static void CloseIfOpen()
        {
            if (_instance != null && _instance.IsVisible)
            {
                // Queued on the window's dispatcher so callers on other threads can cancel it;
                // setting DialogResult to false closes the dialog.
                _instance.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // Re-checked because OnClosed may clear the field before the queued action
                        // runs.
                        if (_instance != null) _instance.DialogResult = false;
                    }
                    catch { /* ignored */}
                }));
            }
        }

        public ConnectionWizardView()
        {
            InitializeComponent();
            Loaded += Window_Loaded;
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as ConnectionWizardViewModel;
            if (vm == null) throw new NullReferenceException("ViewModel is null");
            var valid = vm.ValidateConnection();
            // On failed validation the window stays open for correction.
            if (!valid) return;
            DialogResult = true;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            if (_instance != null)
            {
                _instance = null;
            }
            base.OnClosed(e);
        }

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
    }
}
