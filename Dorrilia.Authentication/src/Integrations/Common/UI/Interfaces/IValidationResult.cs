/*
 * The outcome of one validation, made of a severity type and a message.
 */
using Dorrilia.Integrations.Common.UI.Models;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    public interface IValidationResult
    {
        ValidationResultType Type { get; }
        string Message { get; }
    }
}
