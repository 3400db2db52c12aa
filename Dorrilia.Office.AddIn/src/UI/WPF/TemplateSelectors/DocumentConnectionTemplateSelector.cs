/*
 * Picks the accessible or inaccessible connection template from the item's IsAccessible flag. A
 * null item gets the inaccessible template. The direct cast throws for any non-null item that is
 * not a ConnectionViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels;

namespace Dorrilia.Office.AddIn.UI.WPF.TemplateSelectors
{
    public class DocumentConnectionTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AccessibleConnection { get; set; }
        public DataTemplate InaccessibleConnection { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var connection = (ConnectionViewModel)item;
            if (connection == null || !connection.IsAccessible)
            {
                return InaccessibleConnection;
            }

            return AccessibleConnection;
        }
    }
}
