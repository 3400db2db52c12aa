/*
 * Internal callback that tells a ribbon holder its state has changed.
 */
namespace Dorrilia.Office.AddIn.UI.Ribbon
{
    internal interface IRibbonState
    {
        void StateChanged();
    }
}
