/*
 * Handler signature for an items-loaded notification and its arguments.
 */
namespace Dorrilia.Office.AddIn.UI.WPF.Events
{
    public delegate void ItemsLoadedEventHandler(object sender, ItemsLoadedEventArgs e);
}
