using Dorrilia.Integrations.Common.UI.Enumerations;

namespace Dorrilia.Integrations.Common.UI.Messages.DialogMessages
{
    /// <summary>
    /// Sort orders of dialog buttons. CancelFirst (the StandardDialogButtons.Cancel slot) is the dialog's own close
    /// command; Cancel is a plain close button placed before the other buttons.
    /// </summary>
    public static class CommandSortOrder
    {
        public const int CancelFirst = (int)StandardDialogButtons.Cancel;

        public const int Cancel = -2;
    }
}
