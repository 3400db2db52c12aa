using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Dorrilia.CoreLib.Hashing
{
    /// <summary>
    /// Combines the hashes of the items in Set. Equality is declared against other combiners.
    /// </summary>
    public interface IHashCombiner<T> : IEquatable<IHashCombiner<T>>
    {
        IEnumerable<T> Set { get; }

        // GetHashCode declared in case interfaces are only used, and object.GetHashCode is not used.
        int GetHashCode();
    }
}
