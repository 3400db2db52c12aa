/*
 * Immutable pair of a ValidationResultType and a message, both set once in the constructor and
 * exposed read-only through IValidationResult.
 */
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Integrations.Common.UI.Models
{
    public class ValidationResult : IValidationResult
    {
        public ValidationResult(ValidationResultType type, string message)
        {
            this.Message = message;
            this.Type = type;
        }

        public ValidationResultType Type { get; }

        public string Message { get; }
    }
}
