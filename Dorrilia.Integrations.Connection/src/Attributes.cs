// Stand-ins for two attributes the files use that the referenced libraries lack: net48 has no
// System.Diagnostics.CodeAnalysis.NotNullWhenAttribute, and JetBrains.Annotations 2023.2.0 has no [Positive].
namespace System.Diagnostics.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class NotNullWhenAttribute : Attribute
    {
        public NotNullWhenAttribute(bool returnValue) => ReturnValue = returnValue;
        public bool ReturnValue { get; }
    }
}

namespace JetBrains.Annotations
{
    [System.AttributeUsage(System.AttributeTargets.Parameter | System.AttributeTargets.Property | System.AttributeTargets.Field)]
    internal sealed class PositiveAttribute : System.Attribute
    {
    }
}
