/*
 * Contract for per-connection caches of cell value change view models keyed by int. A cache can be
 * fetched for one connection or all caches for a group, and write-back changes can be generated
 * through a dialog for a set of connection ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using DynamicData;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces.Controllers
{
    public interface IWritableChangesController
    {
        SourceCache<CellValueChangeViewModel, int> GetSourceCache(Guid connectionId);

        IEnumerable<SourceCache<CellValueChangeViewModel, int>> GetSourceCaches(Guid groupId);

        Task<bool> GenerateWriteBackChangesWithDialogAsync(IEnumerable<Guid> connectionIds);
    }
}
