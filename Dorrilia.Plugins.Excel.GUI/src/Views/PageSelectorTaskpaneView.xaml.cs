using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    /// Interaction logic for PageSelectorTaskpaneView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class PageSelectorTaskpaneView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PageSelectorTaskpaneView"/> class.
        /// </summary>
        public PageSelectorTaskpaneView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the pane's dispatcher to the view model so it can send updates to the pane's UI
        /// thread.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is PageSelectorTaskpaneViewModel viewModel))
            {
                return;
            }

            viewModel.TaskpaneDispatcher = Dispatcher;
        }
    }
}
