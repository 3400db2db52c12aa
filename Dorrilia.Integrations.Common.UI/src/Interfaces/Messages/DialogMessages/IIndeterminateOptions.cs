/*
 * Options for an indeterminate progress dialog: a subject that carries the indeterminate flag.
 */
using System.Reactive.Subjects;

namespace Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages
{
  public interface IIndeterminateOptions
  {
    ISubject<bool> IsIndeterminateStream { get; }
  }
}
