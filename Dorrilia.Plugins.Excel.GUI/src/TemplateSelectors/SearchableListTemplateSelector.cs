/*
 * Picks the data template for an item: CellValueChangeViewModel items with a SearchableItemList
 * get the searchable-list template, and every other item gets the read-only one.
 */
using System.Windows;
using System.Windows.Controls;
using Dorrilia.Plugins.Excel.GUI.ViewModels;

namespace Dorrilia.Plugins.Excel.GUI.TemplateSelectors
{

    public class SearchableListTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SearchableListDataTemplate { get; set; }
        public DataTemplate ReadOnlyDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {

            if (item is CellValueChangeViewModel obj)
            {
                // A null list means there are no values to search.
                return obj.SearchableItemList == null ? ReadOnlyDataTemplate : SearchableListDataTemplate;
            }

            return ReadOnlyDataTemplate;
        }
    }

}
