using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent
{
#pragma warning disable 618
    /// <summary>
    /// Page selections match when they hold the same members (SelectedPagesEqualityComparer) in the
    /// same positions: a time page keeps its period at its own index.
    /// </summary>
    public class TimeSensitiveSelectedPagesEqualityComparer : SelectedPagesEqualityComparer, IEqualityComparer<long[]>
    {
        public new bool Equals(long[] x, long[] y)
        {
            return base.Equals(x, y) && (x == null || x.SequenceEqual(y));
        }
    }
#pragma warning restore 618
}
