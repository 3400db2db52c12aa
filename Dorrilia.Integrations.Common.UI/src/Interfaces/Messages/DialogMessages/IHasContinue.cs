/*
 * Lets a dialog message expose the command options for its continue action.
 */
namespace Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages
{
    public interface IHasContinue
    {
        ICommandOptions ContinueOptions { get; }
    }
}
