/*
 * Ribbon label callback; the handler may replace the label through the ref parameter.
 */
namespace Dorrilia.PowerPointAddIn.Ribbon
{
    public delegate void GetLabelEvent(object sender, ref string label);
}
