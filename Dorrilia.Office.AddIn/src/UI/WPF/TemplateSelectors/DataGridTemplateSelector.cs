/*
 * Chooses a data grid cell's template by reading the bound item as a boolean flag, falling back to
 * the default template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorrilia.Office.AddIn.UI.WPF.TemplateSelectors
{
    public class DataGridTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultCellTemplate { get; set; }
        public DataTemplate EditableCellTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Null or false gives DefaultCellTemplate and true gives EditableCellTemplate; a
            // non-null item that is not a bool throws InvalidCastException.
            return item == null ? DefaultCellTemplate : (!(bool) item ? DefaultCellTemplate : EditableCellTemplate);
        }
    }
}
