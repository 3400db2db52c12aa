/*
 * Immutable pairing of a validation outcome type with its message, both fixed by the constructor
 * and exposed read-only.
 */
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Models
{
    public class ValidationResult : IValidationResult
    {
        public ValidationResult(ValidationResultType type, string message)
        {
            Message = message;
            Type = type;
        }

        public ValidationResultType Type { get; }

        public string Message { get; }
    }
}
