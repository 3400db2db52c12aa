/*
 * Explicit values: ReadOnly is 0, so default(ConnectionType) is ReadOnly.
 */
namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public enum ConnectionType
    {
        ReadOnly = 0,
        ReadWrite = 1
    }
}
