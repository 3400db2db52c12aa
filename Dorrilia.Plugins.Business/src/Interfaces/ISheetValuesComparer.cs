using Dorrilia.CoreLib.Hashing;
using Dorrilia.Spreadsheet.Models;
using Dorrilia.Spreadsheet.Sheet;
using Dorrilia.Integrations.Connection;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Business.Interfaces
{
    public interface ISheetValuesComparer
    {
        /// <summary>
        /// Returns only changed cells, keyed by order-independent member ID sets.
        /// </summary>
        Task<IDictionary<SeedFactorHash<long>, CellValueChange>> CompareAsync(ISheet sheet, DorriliaConnection connection);

        /// <summary>
        /// Checks if the two cell values are equal
        /// </summary>
        /// <param name="oldValue">old value</param>
        /// <param name="newValue">new value</param>
        /// <returns>True if they are equal otherwise false</returns>
        bool AreEqual(object oldValue, object newValue);
    }
}
