namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    /// <summary>
    /// A ribbon control's state changed: the ribbon asks Excel to call its callbacks again.
    /// </summary>
    public class RefreshRibbonMessage
    {
    }
}
