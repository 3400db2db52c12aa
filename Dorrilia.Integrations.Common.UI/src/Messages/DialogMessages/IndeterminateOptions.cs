/*
 * Holds whether progress is indeterminate as a BehaviorSubject starting at true, replaying the
 * latest value to new subscribers.
 */
using System.Reactive.Subjects;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;

namespace Dorrilia.Integrations.Common.UI.Messages.DialogMessages
{
    public class IndeterminateOptions : IIndeterminateOptions
    {
        public ISubject<bool> IsIndeterminateStream { get; set; } = new BehaviorSubject<bool>(true);
    }
}
