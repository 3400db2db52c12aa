/*
 * One validation outcome, made of a message and its ValidationResultType.
 */
using Dorrilia.Integrations.Common.UI.Enumerations;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  public interface IValidationResult
  {
    ValidationResultType Type { get; }

    string Message { get; }
  }
}
