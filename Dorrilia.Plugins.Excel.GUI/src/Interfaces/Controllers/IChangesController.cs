/*
 * Keeps, per connection id, a pair of a refresh flag and a DynamicData SourceCache of cell value
 * changes keyed by int. The pairs can be read back one at a time or by group id.
 */
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using DynamicData;
using System;
using System.Collections.Generic;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers
{
    public interface IChangesController : IHasConnectionGroupTracker
    {
        /// <summary>
        /// Both parts travel as one value tuple, so a caller changing only the flag must still pass
        /// a cache, such as the one GetSourceCache returned.
        /// </summary>
        void UpdateSourceCache(Guid connectionId, (bool requiresRefresh, SourceCache<CellValueChangeViewModel, int> cellValueChange) updatedValue);

        (bool requiresRefresh, SourceCache<CellValueChangeViewModel, int> cellValueChange) GetSourceCache(Guid connectionId);

        IEnumerable<(bool requiresRefresh, SourceCache<CellValueChangeViewModel, int> cellValueChange)> GetSourceCaches(Guid groupId);
    }
}
