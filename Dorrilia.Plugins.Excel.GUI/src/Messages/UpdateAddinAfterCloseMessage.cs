/*
 * Empty marker message for updating the add-in after close.
 */
namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class UpdateAddinAfterCloseMessage
    {
      
    }
}
