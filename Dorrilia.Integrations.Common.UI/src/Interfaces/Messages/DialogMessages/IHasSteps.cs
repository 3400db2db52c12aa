/*
 * Exposes observable step options for content shown in several steps.
 */
namespace Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages
{
    public interface IHasSteps
    {
        IStepOptions StepOptions { get; }
    }
}
