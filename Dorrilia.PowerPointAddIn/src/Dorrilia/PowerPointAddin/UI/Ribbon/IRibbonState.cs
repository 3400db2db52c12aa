/*
 * Lets an object be told that the ribbon's state changed.
 */
namespace Dorrilia.PowerPointAddIn.UI.Ribbon
{
    public interface IRibbonState
    {
        void StateChanged();
    }
}
