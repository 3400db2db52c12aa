/*
 * Handler signature for selecting a view, with its event arguments.
 */
namespace Dorrilia.Office.AddIn.UI.WPF.Events
{
    public delegate void ViewSelectedEventHandler(object sender, ViewSelectedEventArgs e);
}
