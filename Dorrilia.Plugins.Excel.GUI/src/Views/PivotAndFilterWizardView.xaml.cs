/*
 * Code-behind for the pivot-and-filter wizard window. The constructor that takes a view model sets
 * it as data context before building the XAML, so bindings resolve against it from the start. If
 * the view model is neither new nor pivoted, the window listens on the message queue for a close
 * message, which closes the dialog with true. Finish validates the connection before closing with
 * true. The window can be dragged by its border and centres itself on load.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;

using Dorrilia.WPF.UI.Classes;
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Plugins.Excel.GUI.Messages;
using Dorrilia.Plugins.Excel.GUI.Modules;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.Logging.LoggingProxy.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    [ExcludeFromCodeCoverage]
    public partial class PivotAndFilterWizardView : DorriliaWindow
    {
        private static readonly ILoggingProxy _log = new LoggingFactory<PivotAndFilterWizardView>().Create();

        /// <summary>
        /// Parameterless constructor: builds the view with no data context and no message
        /// subscription.
        /// </summary>
        public PivotAndFilterWizardView()
        {
            InitializeComponent();
        }

        public PivotAndFilterWizardView(PivotAndFilterViewModel vm, IReactiveMessageQueue messageQueue,
            IScheduler scheduler)
        {
            DataContext = vm;
            InitializeComponent();

            if ( vm.IsNewOrPivoted == false )
            {
                // ObserveOn delivers each close message on the supplied scheduler; since the
                // callback sets DialogResult, that scheduler must run where the window may be
                // changed.
                var subscription = messageQueue.MessageStream<ClosePivotAndFilterViewMessage>().ObserveOn(scheduler).Subscribe(
                                _ =>
                                {
                                    DialogResult = true;
                                }
                           );
                // Disposing the subscription when the window closes stops later messages from
                // reaching this window.
                Closed += (s, e) => subscription.Dispose();
            }
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            // The view model is read from DataContext on each click rather than cached.
            if ( !(DataContext is PivotAndFilterViewModel _vm) )
            {
                _log.Error("PivotAndFilterWizardView.xaml Finish_Click: ViewModel = null");
                throw new System.NullReferenceException("ViewModel is null");
            }

            if ( _vm.ValidateConnection() == false )
            {
                return;
            }

            DialogResult = true;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ( e.ButtonState == MouseButtonState.Pressed )
            {
                DragMove();
            }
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
    }
}
