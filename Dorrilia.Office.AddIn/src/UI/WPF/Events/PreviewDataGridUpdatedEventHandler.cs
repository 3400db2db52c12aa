/*
 * Handler signature for preview data grid updates and their arguments.
 */
namespace Dorrilia.Office.AddIn.UI.WPF.Events
{
    public delegate void PreviewDataGridUpdatedEventHandler(object sender, PreviewDataGridUpdatedEventArgs e);
}
