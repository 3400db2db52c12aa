/*
 * Handler signature for tagging a view for remapping, with its arguments.
 */
namespace Dorrilia.Office.AddIn.UI.WPF.Events
{
    public delegate void ViewTaggedForRemappingEventHandler(object sender, ViewTaggedForRemappingEventArgs args);
}
