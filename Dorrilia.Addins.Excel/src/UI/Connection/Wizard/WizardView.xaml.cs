/*
 * Runs a two-step connection wizard window whose display is driven entirely by the shared Store.
 * The constructor subscribes to the store, maps each state through WizardSelectors into a
 * WizardViewModel, and Apply renders it on the UI thread. Buttons and window events do not change
 * the UI directly; they dispatch wizard or filter actions, and the resulting state comes back
 * through the subscription. The subscription lives from construction until the window is unloaded.
 * Mouse presses and drags on the window dispatch a filter ExpandPanel action.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Dorrilia.Addins.Excel;
using Dorrilia.Addins.Excel.Connection.Wizard;
using Dorrilia.Addins.Excel.Connection.Wizard.Filter;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Addins.Excel.Utils;
using DialogHelper = Dorrilia.WPF.UI.Classes.DialogHelper;

namespace Dorrilia.Addins.UI.Connection.Wizard
{
    /// <summary>
    ///     Logica di interazione per WizardView.xaml
    /// </summary>
    public partial class WizardView : Window
    {
        /// <summary>
        /// Created in the constructor and disposed in Window_Unloaded; after that the window gets
        /// no more state updates.
        /// </summary>
        readonly IDisposable _subscription;
        /// <summary>
        /// Path of the page last loaded into Frame, used to avoid loading the same page again.
        /// </summary>
        string _stepContent;

        public WizardView()
        {
            InitializeComponent();

            Loaded += Window_Loaded;
            Unloaded += Window_Unloaded;
            Closed += Window_Closed;

            MouseDown += Window_MouseDown;
            LocationChanged += Window_LocationChanged;

            _subscription = Store.Instance
                .Select(y => WizardSelectors.WizardSelector(y))
                .Subscribe(Apply);
        }

        public void Apply(WizardViewModel model)
        {
            // Invoke runs the update synchronously on the window's UI thread, so Apply can be
            // called from a store notification on any thread.
            Dispatcher.Invoke(delegate
            {
                //Banner
                ConnectBannerStep.Fill = FindResource(
                        model.CurrentStep == 1 ? "BannerActiveStepColor" : "BannerUnactiveStepColor")
                    as System.Windows.Media.Brush;

                SelectBannerStep.Fill = FindResource(
                        model.CurrentStep == 2 ? "BannerActiveStepColor" : "BannerUnactiveStepColor")
                    as System.Windows.Media.Brush;

                ConnectBannerStepNumber.Foreground = FindResource(model.CurrentStep == 1
                        ? "BannerActiveStepNumberForeground"
                        : "BannerUnactiveStepNumberForeground")
                    as System.Windows.Media.Brush;

                SelectBannerStepNumber.Foreground = FindResource(model.CurrentStep == 2
                        ? "BannerActiveStepNumberForeground"
                        : "BannerUnactiveStepNumberForeground")
                    as System.Windows.Media.Brush;

                ConnectBannerStepLabel.FontWeight = model.CurrentStep == 1 ? FontWeights.Bold : FontWeights.Normal;

                SelectBannerStepLabel.FontWeight = model.CurrentStep == 2 ? FontWeights.Bold : FontWeights.Normal;

                //WizardWindow
                Title.Text = model.Title;

                Description.Text = model.Description;

                if (!string.IsNullOrEmpty(model.StepContent) && model.StepContent != _stepContent)
                {
                    _stepContent = model.StepContent;
                    Frame.Navigate(
                        new Uri("pack://application:,,,/" + GetType().Assembly.GetName().Name + ";component"
                                                           + model.StepContent, UriKind.Absolute));
                }

                HeaderStepLabels.Visibility = !model.PivotPanelStepOnly ? Visibility.Visible : Visibility.Hidden;
                // Hidden keeps the button's layout space, while Next and Finish use Collapsed and
                // give theirs up.
                Previous.Visibility = model.PreviousVisible ? Visibility.Visible : Visibility.Hidden;
                // On step 2 this reads the live store state rather than the model; Previous stays
                // disabled until the filter reports loaded. On other steps it is always enabled.
                Previous.IsEnabled = model.CurrentStep != 2 || Store.Instance.GetState().Wizard.Filter.IsLoaded;

                Next.Visibility = model.NextVisible ? Visibility.Visible : Visibility.Collapsed;
                Next.IsEnabled = model.NextEnabled;

                Cancel.IsEnabled = model.CancelEnabled;

                Finish.Visibility = model.FinishVisible ? Visibility.Visible : Visibility.Collapsed;
                Finish.IsEnabled = model.FinishEnabled;
            });
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.PreviousStep());
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.NextStep());
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.Cancel());
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.Finish());
        }

        /// <summary>
        /// Any close of the window, including the system close, reports cancellation to the store.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.Cancel());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With an owner the window is centred on it; otherwise DialogHelper centres it.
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
            _subscription.Dispose();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press that reaches the window dispatches ExpandPanel with an empty
            // argument.
            Store.Instance.Dispatch(FilterActions.ExpandPanel(""));
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Reacts only while the left button is held, as during a drag, so moves made by other
            // means dispatch nothing.
            if ((System.Windows.Forms.Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
            {
                Store.Instance.Dispatch(FilterActions.ExpandPanel(""));
            }
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Store.Instance.Dispatch(WizardActions.Cancel());
            // Closing also raises Closed, whose handler dispatches Cancel as well.
            base.Close();
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, hence the check.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
