/*
 * Compares page-id arrays as multisets for use as dictionary keys, so order is ignored but
 * duplicates are not.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
    [Obsolete("Do not use on it's own, see TimeSensitiveSelectedPagesEqualityComparer")]
    public class SelectedPagesEqualityComparer : IEqualityComparer<long[]>
    {
        public bool Equals(long[] x, long[] y)
        {
            if (x == null && y == null) {
                return true;
            }
            else if (x != null && y == null) {
                return false;
            }
            else if (x == null && y != null) {
                return false;
            }
            else if (x.Length != y.Length) {
                return false;
            }
            else if (x.Length == 0 && y.Length == 0) {
                return true;
            }
            // Sorts copies of both arrays before comparing them, so {3,1} equals {1,3}, while
            // {1,1,2} and {1,2,2} differ.
            return x.OrderBy(qq => qq).SequenceEqual(y.OrderBy(qq => qq));
        }

        public int GetHashCode(long[] obj)
        {
            // A constant hash puts equal arrays in the same bucket whatever their order, which
            // leaves every match to Equals.
            return 7;
        }
    }
}
