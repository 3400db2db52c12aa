/*
 * Four operation kinds: create, pivot, pivot refresh and refresh.
 */
namespace Dorrilia.Office.AddIn.Classes
{
    public enum ProgressType
    {
        Create,
        Pivot,
        PivotRefresh,
        Refresh
    }
}
