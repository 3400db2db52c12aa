/*
 * Chooses TaggedView for a ViewDetails item tagged for remapping and UntaggedView otherwise,
 * including for a null item. A template property that was never assigned returns null.
 */
using System.Windows;
using System.Windows.Controls;
using Dorrilia.Office.AddIn.BL;

namespace Dorrilia.Office.AddIn.UI.WPF.TemplateSelectors
{
    public class ViewDetailsItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TaggedView { get; set; }
        public DataTemplate UntaggedView { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var vd = (ViewDetails)item;
            if (vd != null && vd.IsTaggedForRemapping)
            {
                return TaggedView;
            }

            return UntaggedView;
        }
    }
}
