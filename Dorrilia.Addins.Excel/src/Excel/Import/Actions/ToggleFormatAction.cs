/*
 * Data-free IAction whose Equals matches any non-null object of the identical runtime type, so all
 * instances compare equal.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Import.Actions
{
    public class ToggleFormatAction : IAction
    {
        public override bool Equals(object obj)
        {
            return obj != null && GetType() == obj.GetType();
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
