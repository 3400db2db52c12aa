/*
 * Selection-change callback whose handlers can write back through the ref canChange flag.
 */
namespace Dorrilia.Office.AddIn.Classes
{
    public delegate void PreviewSelectionChangedEvent(object sender, bool newState, ref bool canChange);
}
