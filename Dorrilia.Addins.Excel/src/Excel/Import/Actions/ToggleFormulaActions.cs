/*
 * Factory for ToggleFormulaAction. EnableFormula builds a fresh, field-less instance on every
 * call.
 */
namespace Dorrilia.Addins.Excel.Import.Actions
{
    public static class ToggleFormulaActions
    {

#pragma warning disable CAC001
        public static ToggleFormulaAction EnableFormula()
#pragma warning restore CAC001
        {
            return new ToggleFormulaAction();
        }
    }
}
