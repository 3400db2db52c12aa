/*
 * Compares a sheet's current values against a connection by passing the sheet, the connection, the
 * injected repositories and the cell factory to ConnectionHelper.Compare, with no cancellation.
 * Equality of single values is delegated to RangeValuesComparer.AreEqual, so both comparisons
 * share one rule.
 */
using Dorrilia.CoreLib.Hashing;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Spreadsheet.Cell;
using Dorrilia.Spreadsheet.Models;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business.Models
{
    public class SheetValuesComparer : ISheetValuesComparer
    {
        private readonly ICellRepository _cellRepository;
        private readonly INamedRangeRepository _rangeRepo;
        private readonly IConnectedWorksheetRepository _connectedWorksheetRepository;
        private readonly CellFactory _cellFactory;

        public SheetValuesComparer(ICellRepository cellRepository, INamedRangeRepository rangeRepo, IConnectedWorksheetRepository connectedWorksheetRepository, CellFactory cellFactory)
        {
            // All four dependencies are required; a null one fails here instead of later during a
            // comparison.
            _cellRepository = cellRepository ?? throw new ArgumentNullException(nameof(cellRepository));
            _rangeRepo = rangeRepo ?? throw new ArgumentNullException(nameof(rangeRepo));
            _connectedWorksheetRepository = connectedWorksheetRepository ?? throw new ArgumentNullException(nameof(connectedWorksheetRepository));
            _cellFactory = cellFactory ?? throw new ArgumentNullException(nameof(cellFactory));
        }

        [ExcludeFromCodeCoverage]
        public async Task<IDictionary<SeedFactorHash<long>, CellValueChange>> CompareAsync(ISheet sheet, DorriliaConnection connection)
        {
            return await ConnectionHelper
                .Compare(sheet, connection, _rangeRepo, _cellRepository, _connectedWorksheetRepository, _cellFactory, CancellationToken.None);
        }

        /// <summary>
        /// Two nulls are equal, a single null is not, doubles differing by less than 1e-16 or by at
        /// most one unit in the last bit are equal, and anything else uses Equals.
        /// </summary>
        public bool AreEqual(object oldValue, object newValue) => RangeValuesComparer.AreEqual(oldValue, newValue);
    }
}
