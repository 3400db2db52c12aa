/*
 * Adds the chart wizard's view model field to the AddChartView partial class.
 */
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent;

namespace Dorrilia.Office.AddIn.Views.Dialogs
{
    public partial class AddChartView
    {
        private AddChartWizardViewModel _vm;
    }
}
