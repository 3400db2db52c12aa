/*
 * Validation severities ordered by underlying value: None is 0, Information 1, Warning 2 and Error
 * 3.
 */
namespace Dorrilia.Integrations.Common.UI.Models
{
    public enum ValidationResultType
    {
        None,
        Information,
        Warning,
        Error
    }
}
