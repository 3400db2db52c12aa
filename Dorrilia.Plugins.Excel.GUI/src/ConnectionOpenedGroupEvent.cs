/*
 * Delegate types for events that pass either a changed User or only the sender.
 */
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Excel.GUI
{
    public delegate void OnUserStateChangedEvent(object sender, User user);

    public delegate void OnValueChangedEvent(object sender);
}
