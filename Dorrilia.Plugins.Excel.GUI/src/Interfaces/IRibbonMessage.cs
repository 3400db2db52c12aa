namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    /// <summary>
    /// Marks a message sent by a ribbon control; AppController logs each one as a user action.
    /// </summary>
    public interface IRibbonMessage
    {
    }
}
