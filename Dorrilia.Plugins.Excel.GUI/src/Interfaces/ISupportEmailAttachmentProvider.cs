/*
 * Returns the attachment files for a support email as a string array.
 */
namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    public interface ISupportEmailAttachmentProvider
    {
        string[] GetAttachmentFiles();
    }
}
