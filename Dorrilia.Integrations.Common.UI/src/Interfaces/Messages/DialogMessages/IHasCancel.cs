/*
 * Lets a dialog message expose the command options for its cancel action.
 */
namespace Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages
{
    public interface IHasCancel
    {
        ICommandOptions CancelOptions { get; }
    }
}
