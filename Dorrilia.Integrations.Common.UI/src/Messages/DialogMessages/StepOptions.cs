/*
 * Both subjects are BehaviorSubjects starting at 1, so any new subscriber immediately receives the
 * latest step number.
 */
using System.Reactive.Subjects;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;

namespace Dorrilia.Integrations.Common.UI.Messages.DialogMessages
{
    public class StepOptions : IStepOptions
    {
        public ISubject<int> MaxSteps { get; set; } = new BehaviorSubject<int>(1);

        public ISubject<int> CurrentStep { get; set; } = new BehaviorSubject<int>(1);
    }
}
