/*
 * Step count and current step as subjects, which can be both pushed to and observed.
 */
using System.Reactive.Subjects;

namespace Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages
{
    public interface IStepOptions
    {
        ISubject<int> MaxSteps { get; }

        ISubject<int> CurrentStep { get; }
    }
}
