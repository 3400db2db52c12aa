/*
 * Code behind for a chart-adding wizard dialog. It builds its AddChartWizardViewModel in the
 * constructor and binds to it, and shows a notification message and icon that depend on which
 * wizard step is active. Error lists arrive through ErrorsHandledRelay; an empty or null list
 * restores the info text, and any other list is joined into an error message. Cursor, drag and
 * close handlers react to mouse input and the view model's busy state.
 */
namespace Dorrilia.Office.AddIn.Views.Dialogs
{
    using Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent;
    using Dorrilia.Office.ClientLibrary.Enums;
    using Dorrilia.Office.ClientLibrary.Interfaces;
    using Dorrilia.Office.Resources;
    using Dorrilia.WPF.UI.Commands;
    using Dorrilia.WPF.UI.Views;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
    using Dorrilia.Office.BusinessLibrary.Data.Models;
    using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders;
    using Dorrilia.Office.AddIn.Interfaces;
    using Dorrilia.Integrations.Common.Settings.Interfaces;
    using IApplicationSettings = Dorrilia.Integrations.Common.Settings.Interfaces.IApplicationSettings;

#pragma warning disable SA1600 // Elements should be documented
    public partial class AddChartView : DorriliaWindow
    {
        /// <summary>
        /// Message shown in the dialog's notification area, set by the SetXStepText methods.
        /// </summary>
        public static readonly DependencyProperty MessageTextProperty = 
            DependencyProperty.Register("MessageText", typeof(string), typeof(AddChartView), new PropertyMetadata(null));

        /// <summary>
        /// Starts as Info; switched to Error whenever a non-empty error list is shown.
        /// </summary>
        public static readonly DependencyProperty IconTypeProperty = 
            DependencyProperty.Register("IconType", typeof(NotificationTypes), typeof(AddChartView), new PropertyMetadata(NotificationTypes.Info));

        public string MessageText
        {
            get => (string)GetValue(MessageTextProperty);
            set => SetValue(MessageTextProperty, value);
        }

        public NotificationTypes IconType
        {
            get => (NotificationTypes)GetValue(IconTypeProperty);
            set => SetValue(IconTypeProperty, value);
        }

        /// <summary>
        /// Each read returns a new command that routes an error list into SetMessageText.
        /// </summary>
        public RelayCommand<List<string>> ErrorsHandledRelay => new RelayCommand<List<string>>(SetMessageText);

        /// <summary>
        /// Centres on the owner only when one was assigned before the window loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Owner != null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application, so the cursor chosen here stays
        /// until another handler resets it.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = _vm != null && _vm.IsBusy ? Cursors.AppStarting : Cursors.Arrow;
        }

        /// <summary>
        /// Leaving a button while busy shows the wait cursor; otherwise the cursor goes back to the
        /// arrow.
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = _vm != null && _vm.IsBusy ? Cursors.Wait : Cursors.Arrow;
        }

        /// <summary>
        /// Picks the text builder for the active step, checking connection first and then pages;
        /// any other state counts as the chart step.
        /// </summary>
        private void SetMessageText(List<string> errors)
        {
            if (_vm.SelectConnectionWizardStep.IsActive)
            {
                SetConnectionStepText(errors);
            }
            else if (_vm.SelectPagesWizardStep.IsActive)
            {
                SetPagesStepText(errors);
            }
            else
            {
                SetChartStepText(errors);
            }
        }

        /// <summary>
        /// null or empty errors show the info text; otherwise errors are joined in order and shown
        /// with the Error icon.
        /// </summary>
        private void SetConnectionStepText(List<string> errors)
        {
            string messageText = string.Empty;
            if (errors == null || !errors.Any())
            {
                IconType = NotificationTypes.Info;
                MessageText = LocalisedResource.AddConnectionInfo;
                return;
            }

            foreach (string error in errors)
            {
                if (string.IsNullOrEmpty(messageText))
                {
                    messageText = error;
                }
                else
                {
                    // Separator is "<", a newline and ">", so ["A", "B"] becomes "A<\n>B"; empty
                    // entries before the first non-empty one are dropped.
                    messageText += $"<\n>{error}";
                }
            }

            IconType = NotificationTypes.Error;
            MessageText = messageText;
        }

        private void SetPagesStepText(List<string> errors)
        {
            string messageText = string.Empty;
            if (errors == null || !errors.Any())
            {
                IconType = NotificationTypes.Info;
                MessageText = LocalisedResource.AddConnectionInfo;
                return;
            }

            foreach (string error in errors)
            {
                if (string.IsNullOrEmpty(messageText))
                {
                    messageText = error;
                }
                else
                {
                    messageText += $"<\n>{error}";
                }
            }

            IconType = NotificationTypes.Error;
            MessageText = messageText;
        }

        private void SetChartStepText(List<string> errors)
        {
            string messageText = string.Empty;
            if (errors == null || !errors.Any())
            {
                IconType = NotificationTypes.Info;
                MessageText = LocalisedResource.AddConnectionInfo;
                return;
            }

            foreach (string error in errors)
            {
                if (string.IsNullOrEmpty(messageText))
                {
                    messageText = error;
                }
                else
                {
                    messageText += $"<\n>{error}";
                }
            }

            IconType = NotificationTypes.Error;
            MessageText = messageText;
        }

        /// <summary>
        /// Keeps _vm in step with any DataContext later assigned from outside.
        /// </summary>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _vm = DataContext as AddChartWizardViewModel;
        }

        /// <summary>
        /// A false DialogResult also closes the dialog when it is shown modally.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _log.Info("Cancel clicked", false);
            DialogResult = false;
        }

        /// <summary>
        /// The view model is set as DataContext before InitializeComponent, so bindings parsed from
        /// XAML find it at once.
        /// </summary>
        public AddChartView(object slide, DocumentCache documentCache, ComponentType componentType, DorriliaObject selectedObject, Microsoft.Office.Core.XlChartType originalChartType, IDorriliaDataSource quatavioSource, IApplicationSettings settings)
        {
            _vm = new AddChartWizardViewModel(slide, documentCache, componentType, selectedObject, originalChartType, quatavioSource, settings);
            DataContext = _vm;

            InitializeComponent();

            // When an existing object is being edited, its stored hidden dimensions are passed to
            // the pages step.
            if (_vm.SelectPagesWizardStep != null && selectedObject != null)
            {
                _vm.SelectPagesWizardStep.SetHiddenDimensions(selectedObject.ShapeTag.HiddenDimensions);
            }

            // Shows the info text and icon for the opening step.
            SetMessageText(null);
        }

        /// <summary>
        /// Sets DialogResult to true, which lets the caller read the result from _vm; a missing
        /// view model is logged and raised instead.
        /// </summary>
        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            if (_vm == null)
            {
                _log.Error("Finish: ViewModel is null");
                throw new NullReferenceException("ViewModel is null");
            }

            DialogResult = true;
        }

        /// <summary>
        /// DragMove is called only while the left button is down, so dragging the border moves the
        /// window.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
#pragma warning restore SA1600 // Elements should be documented
    }
}
