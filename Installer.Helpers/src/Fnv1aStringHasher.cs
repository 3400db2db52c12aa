using System.Diagnostics.CodeAnalysis;

// ReSharper disable once CheckNamespace
internal sealed class Fnv1aStringHasher
{
    // This is the classic FNV-1a hash
    [SuppressMessage("ReSharper", "UseNullPropagation")]
    internal static uint ComputeStringHash(string s)
    {
        uint result = 0;

        if (s != null)
        {
            // FNV-1a 32-bit offset basis; null input returns 0 instead, which is indistinguishable
            // from a hash that happens to be 0.
            result = 2166136261;

            for (var i = 0; i < s.Length; i++)
            {
                // Each UTF-16 char is mixed in whole, not per byte, and multiplication wraps
                // silently in the default unchecked context.
                result = (s[i] ^ result) * 16777619;
            }
        }

        return result;
    }
}
