/*
 * Recipient kinds with fixed numbers 0 to 3, matching the Simple MAPI recipient classes.
 */
namespace Dorrilia.Plugins.Excel.GUI.Utils.Email
{
    public enum MapiAddress
    {
        ORIG = 0,
        TO = 1,
        CC = 2,
        BCC = 3
    }
}
