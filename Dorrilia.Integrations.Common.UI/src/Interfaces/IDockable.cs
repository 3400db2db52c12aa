/*
 * Exposes a settable dock position that is nullable, so it can be unassigned.
 */
using Dorrilia.Integrations.Common.UI.Enumerations;
using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  public interface IDockable
  {
    DockPosition? DockPosition { get; set; }
  }
}
