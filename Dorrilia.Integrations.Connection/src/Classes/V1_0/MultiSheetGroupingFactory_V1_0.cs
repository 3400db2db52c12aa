/*
 * Converts a multi-sheet grouping between its stored V1_0 form and the in-memory interface,
 * copying Id and IsSync; in both directions a null input gives a null output.
 */
using Dorrilia.Integrations.Connection.Interfaces;
using Dorrilia.Integrations.Connection.Interfaces.V1_0;
using Dorrilia.Integrations.Connection.Models.V1_0;

namespace Dorrilia.Integrations.Connection.Classes.V1_0
{
    internal class MultiSheetGroupingFactory_V1_0 :
        IMultiSheetGroupingFactory_V1_0
    {
        /// <summary>
        /// The null check matters because ConnectedWorkbookFactory_V1_0 passes every element
        /// through Select, so a null element in GroupedConnections becomes a null element instead
        /// of an exception.
        /// </summary>
        public MultiSheetGrouping_V1_0 Create(
            IMultiSheetGrouping multiSheetGrouping)
        {
            if (multiSheetGrouping == null)
            {
                return null;
            }

            else
            {
                return new MultiSheetGrouping_V1_0()
                {
                    Id = multiSheetGrouping.Id,
                    IsSync = multiSheetGrouping.IsSync
                };
            }
        }

        /// <summary>
        /// The in-memory grouping is built through its constructor, with Id first and IsSync
        /// second.
        /// </summary>
        public IMultiSheetGrouping Create(
            MultiSheetGrouping_V1_0 multiSheetGrouping)
        {
            if (multiSheetGrouping == null)
            {
                return null;
            }

            else
            {
                return new Models.MultiSheetGrouping(
                    multiSheetGrouping.Id, multiSheetGrouping.IsSync);
            }
        }
    }
}
