/*
 * Reports whether update checks are disabled; constructing it without an argument reports true.
 */
namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class DisabledCheckForUpdatesMessage
    {
        public bool DisabledUpdatesCheck { get; }

        public DisabledCheckForUpdatesMessage(bool disabledUpdatesCheck = true)
        {
            DisabledUpdatesCheck = disabledUpdatesCheck;
        }
    }
}
