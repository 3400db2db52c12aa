/*
 * Factory for ToggleFormatAction. Each call returns a new instance, which compares equal to every
 * other one.
 */
namespace Dorrilia.Addins.Excel.Import.Actions
{
    public static class ToggleFormatsActions
    {

#pragma warning disable CAC001
        public static ToggleFormatAction EnabledFormat()
#pragma warning restore CAC001
        {
            return new ToggleFormatAction();
        }
    }
}
