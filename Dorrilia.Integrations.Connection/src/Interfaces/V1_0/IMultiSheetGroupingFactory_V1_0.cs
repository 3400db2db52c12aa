/*
 * Maps a multi-sheet grouping to its V1_0 model and back, with one overload for each direction.
 */
#region Using Directives

using Dorrilia.Integrations.Connection.Models.V1_0;

#endregion

namespace Dorrilia.Integrations.Connection.Interfaces.V1_0
{
    internal interface IMultiSheetGroupingFactory_V1_0
    {
        IMultiSheetGrouping Create(MultiSheetGrouping_V1_0 workbookSettings);

        MultiSheetGrouping_V1_0 Create(IMultiSheetGrouping workbookSettings);
    }
}
