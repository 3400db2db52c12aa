/*
 * Wraps any value in a new BehaviorSubject whose subscribers first receive that value, then later
 * updates.
 */
using System.Reactive.Subjects;

namespace Dorrilia.Integrations.Common.UI.Extensions
{
    public static class BehaviorSubjectExtensions
    {
        public static BehaviorSubject<T> ToBehaviorSubject<T>(this T initialValue)
        {
            return new BehaviorSubject<T>(initialValue);
        }
    }
}
