/*
 * Runs the pivot-and-filter wizard as one shared dialog window, created on demand by Instance and
 * cancelled by CloseIfOpen through its dispatcher. Finish closes it with a true result only after
 * PivotAndFilterViewModel.ValidateConnection succeeds, and OnClosed clears the shared reference,
 * since a closed WPF window cannot be shown again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Dorrilia.Addins.Excel.Utils;
using Dorrilia.Addins.Excel.ViewModels;

namespace Dorrilia.Addins.Excel.Views
{
    public partial class PivotAndFilterWizardView
    {
        private static PivotAndFilterWizardView _instance;

        public static PivotAndFilterWizardView Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PivotAndFilterWizardView();
                }

                return _instance;
            }
        }

        public static void CloseIfOpen()
        {
            if (_instance != null && _instance.IsVisible)
            {
                _instance.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // The field is read again because the window may have closed, and OnClosed
                        // nulled it, before this queued action runs; errors from setting
                        // DialogResult are swallowed.
                        if (_instance != null) _instance.DialogResult = false;
                    }
                    catch { /* ignored */}
                }));
            }
        }

        public PivotAndFilterWizardView()
        {
            InitializeComponent();
            Loaded += Window_Loaded;

        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as PivotAndFilterViewModel;
            // A DataContext of any other type or none stops the finish with an exception rather
            // than closing unvalidated.
            if (vm == null) throw new NullReferenceException("ViewModel is null");
            var valid = vm.ValidateConnection();
            if (!valid) return;
            DialogResult = true;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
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
            // With an owner, centre over it; otherwise DialogHelper.Center positions the window.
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
