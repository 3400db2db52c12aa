/*
 * Contract for turning one dialog command's options into a CommandViewModel for display.
 */
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
    public interface ICommandViewModelFactory
    {
        CommandViewModel Create(ICommandOptions commandOptions);
    }
}
