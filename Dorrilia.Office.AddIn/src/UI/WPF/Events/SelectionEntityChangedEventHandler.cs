/*
 * Handler signature for a change of the selected entity, with its arguments.
 */
namespace Dorrilia.Office.AddIn.UI.WPF.Events
{
    public delegate void SelectionEntityChangedEventHandler(object sender, SelectionEntityChangedEventArgs e);
}
