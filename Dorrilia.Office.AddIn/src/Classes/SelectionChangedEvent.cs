/*
 * Callback carrying the sender and its new selection state.
 */
namespace Dorrilia.Office.AddIn.Classes
{
    public delegate void SelectionChangedEvent(object sender, bool newSelectionState);
}
