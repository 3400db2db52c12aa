using System;
using System.Reflection;

namespace Dorrilia.Addins.Excel.States
{
    /// <summary>
    /// Reads one change from the anonymous object given to a state's copy constructor,
    /// e.g. new UIState(previous, new { ShowOverlay = true }).
    /// </summary>
    public static class StateChanges
    {
        /// <summary>
        /// The member named like name (in any case) of changes, converted to T, or old when changes has no such member.
        /// </summary>
        public static T Pick<T>(object changes, string name, T old)
        {
            var property = changes?.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null) return old;
            var value = property.GetValue(changes, null);
            if (value == null) return default(T) == null ? default(T) : old;
            if (value is T) return (T)value;
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
    }
}
