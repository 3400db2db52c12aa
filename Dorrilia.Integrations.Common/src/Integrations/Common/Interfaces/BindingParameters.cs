namespace Dorrilia.Integrations.Common.Interfaces
{
    /// <summary>
    /// How IDependencyInjectionProxy binds an implementation; Value is the constant instance, the
    /// factory method or the (name, value) constructor argument, as Type requires.
    /// </summary>
    public class BindingParameters
    {
        public BindingParameters(BindingType type, object value = null)
        {
            Type = type;
            Value = value;
        }

        public BindingType Type { get; }

        public object Value { get; }
    }
}
