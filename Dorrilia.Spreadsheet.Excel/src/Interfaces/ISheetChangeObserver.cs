using System;
using Dorrilia.CoreLib.Maths2d;

namespace Dorrilia.Spreadsheet.Interfaces
{
    /// <summary>
    /// Fed with the positions of changed cells of one sheet and relays them to its subscribers;
    /// disposing it ends the tracking.
    /// </summary>
    public interface ISheetChangeObserver : IObservable<ImmutableVector>, IObserver<ImmutableVector>, IDisposable
    {
    }
}
