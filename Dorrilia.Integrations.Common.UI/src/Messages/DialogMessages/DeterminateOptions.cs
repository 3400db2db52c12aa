/*
 * Holds the progress percentage as a BehaviorSubject starting at 0, so new subscribers immediately
 * get the latest value.
 */
using System.Reactive.Subjects;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;

namespace Dorrilia.Integrations.Common.UI.Messages.DialogMessages
{
    public class DeterminateOptions : IDeterminateOptions
    {
        public ISubject<int> PercentageProgressStream { get; set; } = new BehaviorSubject<int>(0);
    }
}
