/*
 * Delegate type for handlers told that the sender's state changed.
 */
namespace Dorrilia.PowerPointAddIn
{
    public delegate void OnStateChanged(object sender);
}
