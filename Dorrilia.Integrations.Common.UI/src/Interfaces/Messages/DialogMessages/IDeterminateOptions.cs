/*
 * Options for a determinate progress dialog: a subject that carries percentage values.
 */
using System.Reactive.Subjects;

namespace Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages
{
  public interface IDeterminateOptions
  {
    ISubject<int> PercentageProgressStream { get; }
  }
}
