using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Plugins.Business
{
    public static partial class ConnectionHelper
    {
        /// <summary>
        /// Adds the member to the flat list, then its children (members of <paramref name="remaining"/> whose ParentID is its ID,
        /// in list order) depth first; every member added is taken out of <paramref name="remaining"/>.
        /// </summary>
        private static void FlattenHierarchialChildren(IDimensionMetaData member, List<IDimensionMetaData> remaining, List<IDimensionMetaData> flatList)
        {
            flatList.Add(member);
            var children = remaining.Where(x => x.ParentID == member.ID).ToList();
            remaining.RemoveAll(x => x.ParentID == member.ID);
            children.ForEach(x => FlattenHierarchialChildren(x, remaining, flatList));
        }
    
        /// <summary>The module's line items; one without axes of its own takes the module's (<paramref name="appliesTo"/>).</summary>
        private static async Task<IList<LineItem>> GetLineItemsWithOwnAxiWorkaroundAsync(Guid workspaceID, Guid modelID, long moduleID, DimensionInfo[] appliesTo,
            ILineItemRepository lineItemsRepo, CancellationTokenSource cts)
        {
            var lineItems = await lineItemsRepo.Read(workspaceID, modelID, moduleID, cts?.Token ?? default).ToList();
            foreach (var lineItem in lineItems.Where(x => x.DimensionInfos == null || x.DimensionInfos.Length == 0))
            {
                lineItem.DimensionInfos = appliesTo;
            }
            return lineItems;
        }

        /// <summary>
        /// The module's dimensions with the members the view shows for the page selection, then the module (its line items in the view).
        /// </summary>
        private static async Task<Dictionary<IPivotable, IList<IDimensionMetaData>>> GetDimensionAndMembersInView(Guid workspaceID, Guid modelID, long moduleID,
            long viewID, IDictionary<long, long> activePageMembers, IEnumerable<long> selectedPageMembers, CancellationToken cancellationToken, Module module,
            IDimensionRepository dimRepo, IDimensionMemberRepository memberRepo, ILineItemRepository lineItemsRepo)
        {
            var dimensionsAndMembers = new Dictionary<IPivotable, IList<IDimensionMetaData>>();
            foreach (var dim in await dimRepo.Read(workspaceID, modelID, moduleID, cancellationToken).ToList())
            {
                var members = await memberRepo.Read(workspaceID, modelID, moduleID, viewID, dim.ID, selectedPageMembers, cancellationToken).ToList();
                dimensionsAndMembers.Add(dim, members.ToList<IDimensionMetaData>());
            }
            var lineItems = await lineItemsRepo.Read(workspaceID, modelID, moduleID, viewID, selectedPageMembers, cancellationToken).ToList();
            dimensionsAndMembers.Add(module ?? new Module { ID = moduleID }, lineItems.Select(x => new LineItemsDimension(x) as IDimensionMetaData).ToList());
            return dimensionsAndMembers;
        }
    }
}
