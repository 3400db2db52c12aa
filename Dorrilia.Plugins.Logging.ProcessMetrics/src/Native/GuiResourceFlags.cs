/*
 * Selects which GUI object count GetGuiResources returns for a process.
 */
namespace Dorrilia.Plugins.Logging.ProcessMetrics.Native
{
    public enum GuiResourceFlags
    {
        GR_GDIOBJECTS,
        GR_USEROBJECTS,
        GR_GDIOBJECTS_PEAK = 2,
        GR_USEROBJECTS_PEAK = 4,
    }
}
