/*
 * Describes a connection to a module's data: the customer, workspace, model and module it points
 * at, its page, row and column dimensions with their members, and the active member of each page
 * dimension. The public constructors copy each dimension map into a new dictionary and fill
 * ActivePageMemberByDimID either from an explicit map or from each page dimension's first selected
 * member. CreateClone and CreateCopy both go through the string-id constructor, so they get fresh
 * maps that still share the member lists. UpdateData and ClearDimensionAndMemberData replace the
 * dimension state in place without copying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Office.AddIn.Classes.Connections
{
    public class QueryConnection : DorriliaConnection
    {
        /// <summary>
        /// Reading ViewId returns ModuleId; assigning to it stores nothing.
        /// </summary>
        public long ViewId { get => ModuleId; set { } }

        /// <summary>
        /// True only when PageDimensions is not null, even if it is empty, and the row or column
        /// map has at least one entry.
        /// </summary>
        public override bool HasDimensionAndMemberData()
        {
            return ((PageDimensions != null)
                    &&
                    ((RowDimensions != null && RowDimensions.Any()) || (ColumnDimensions != null && ColumnDimensions.Any()))
                   );
        }

        public QueryConnection():base()
        { }

        protected QueryConnection(Guid id, DateTime lastRefreshed, Guid workspaceId, string workspaceName, Guid modelId, string modelName, long moduleId, string moduleName, IEnumerable<IGrouping<long,ValueTuple<long, bool>>> pageData, IEnumerable<IGrouping<long, ValueTuple<long, bool>>> rowData, IEnumerable<IGrouping<long, ValueTuple<long, bool>>> columnData)
            :this()
        {
            WorkspaceId = workspaceId;
            WorkspaceName = workspaceName;
            ModelId = modelId;
            ModelName = modelName;
            ModuleId = moduleId;
            ModuleName = moduleName;
        }

        /// <summary>
        /// Resolves the customer, workspace, model and module objects to their ids and names, and
        /// rekeys the selected page members by IPivotable.ID; a null selection stays null, so the
        /// chained constructor falls back to IsSelected members, and two keys with the same ID make
        /// ToDictionary throw.
        /// </summary>
        public QueryConnection(Customer customer, Workspace workspace, Model model, Module module, IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<IPivotable, IDimensionMetaData> selectedPageMembers) 
            : this(customer.ID, customer.Name, workspace.ID, workspace.Name, model.ID, model.Name, module.ID, module.Name, pageDimensions, rowDimensions, colDimensions, selectedPageMembers?.ToDictionary(k=>k.Key.ID, v=>v.Value))            
        {
        }

        public QueryConnection(string customerId, string customerName, Guid workspaceId, string workspaceName, Guid modelId, string modelName, long moduleId, string moduleName, IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<long, IDimensionMetaData> selPageMembersByDimID = null)
            : this()
        {
            CustomerId = customerId;
            CustomerName = customerName;
            WorkspaceId = workspaceId;
            WorkspaceName = workspaceName;
            ModelId = modelId;
            ModelName = modelName;
            ModuleId = moduleId;
            ModuleName = moduleName;
            // New dictionaries keep later changes to the caller's maps from reaching this
            // connection, though the member lists inside are shared.
            PageDimensions = pageDimensions == null ? null : pageDimensions.ToDictionary(x => x.Key, x => x.Value);
            RowDimensions = rowDimensions == null ? null : rowDimensions.ToDictionary(x => x.Key, x => x.Value);
            ColumnDimensions = colDimensions == null ? null : colDimensions.ToDictionary(x => x.Key, x => x.Value);
            // Without an explicit map, each page dimension ID maps to its first member with
            // IsSelected set, or null if none is: members A (unselected), B (selected) and C
            // (selected) give B. The map stays null when PageDimensions is null.
            ActivePageMemberByDimID = (selPageMembersByDimID == null) ?
                                            PageDimensions?.ToDictionary(x => x.Key.ID, y => y.Value.FirstOrDefault(m => m.IsSelected)) :
                                            selPageMembersByDimID.ToDictionary(x => x.Key, x => x.Value);
        }
        
        /// <summary>
        /// Drops all three dimension maps, so HasDimensionAndMemberData returns false afterwards;
        /// ActivePageMemberByDimID is left as it was.
        /// </summary>
        public void ClearDimensionAndMemberData(bool callDataChanged)
        {
            RowDimensions = null;
            ColumnDimensions = null;
            PageDimensions = null;
        }

        /// <summary>
        /// Keeps Id and Name, so the result stands for the same connection but has its own
        /// dimension maps.
        /// </summary>
        public override DorriliaConnection CreateClone()
        {
            var c = this;
            
            return new QueryConnection(c.CustomerId, c.CustomerName, c.WorkspaceId, c.WorkspaceName, c.ModelId, c.ModelName, c.ModuleId, c.ModuleName, c.PageDimensions, c.RowDimensions, c.ColumnDimensions, c.ActivePageMemberByDimID) {Id=c.Id, Name=c.Name };
        }

        /// <summary>
        /// Like CreateClone but copies only Name, not Id.
        /// </summary>
        public override DorriliaConnection CreateCopy()
        {
            var c = this;            
            return new QueryConnection(c.CustomerId, c.CustomerName, c.WorkspaceId, c.WorkspaceName, c.ModelId, c.ModelName, c.ModuleId, c.ModuleName, c.PageDimensions, c.RowDimensions, c.ColumnDimensions, c.ActivePageMemberByDimID) {Name = Name};
        }

        /// <summary>
        /// Only replaces an entry for a dimension already in the map, and ignores unknown dimension
        /// ids; throws if ActivePageMemberByDimID is null.
        /// </summary>
        public void SetActivePageMember(long dimensionId, IDimensionMetaData member)
        {
            if (ActivePageMemberByDimID.ContainsKey(dimensionId))
            {
                ActivePageMemberByDimID[dimensionId] = member;
            }
        }

        
        /// <summary>
        /// Gives the module name, a colon and the Id in single quotes.
        /// </summary>
        public override string ToString()
        {
            return $"{ModuleName}:'{Id.ToString()}'";
        }

        /// <summary>
        /// Unlike the constructors, this stores the caller's maps by reference, so later changes to
        /// them show up in this connection.
        /// </summary>
        public void UpdateData(Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<long, IDimensionMetaData> activePageMemberByDimID, bool callUpdateTrigger)
        {
            ActivePageMemberByDimID = activePageMemberByDimID;
            PageDimensions = pageDimensions;
            RowDimensions = rowDimensions;
            ColumnDimensions = colDimensions;
        }
    }
}
