/*
 * Describes one connection to a view: customer, workspace, model, module and view identities, the
 * view's axis versions, and the page, row and column dimension lists. The full constructor copies
 * the incoming dimension maps and, when no active page members are given, takes from each page
 * dimension its first member marked selected. The convenience constructor, CreateClone and
 * CreateCopy all go through that constructor. UpdateData and ClearDimensionAndMemberData later
 * replace or drop the dimension data that HasDimensionAndMemberData checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Plugins.Data.Models;
using Newtonsoft.Json;

namespace Dorrilia.Office.AddIn.Classes.Connections
{
    public class ViewConnection : DorriliaConnection
    {
        public static string DefaultViewName { get; set; } = "default";

        /// <summary>
        /// Swaps only the literal "default" for the configurable DefaultViewName, with a
        /// case-sensitive comparison; "Sales" comes back unchanged, and null also comes back as
        /// null.
        /// </summary>
        public static string GetViewDisplayName(string viewName)
        {
            return string.Compare(viewName, "default") != 0 ? viewName : DefaultViewName;
        }

        /// <summary>
        /// Page dimensions only need to be non-null and may be empty, but at least one of rows or
        /// columns must hold an entry; the parentheses keep the row/column test together under the
        /// page check.
        /// </summary>
        public override bool HasDimensionAndMemberData()
        {
            return PageDimensions != null && (RowDimensions != null && RowDimensions.Any() || ColumnDimensions != null && ColumnDimensions.Any());
        }

        /// <summary>
        /// Newtonsoft skips this property, so a deserialized connection has no ViewDefinition until
        /// one is assigned.
        /// </summary>
        [JsonIgnore]
        public ViewDefinition ViewDefinition { get; set; }

        [JsonIgnore]
        public ViewDefinition PersistentViewDefinition { get; set; }

        public ViewConnection()
        {
        }

        /// <summary>
        /// All entity arguments, and viewDefinition.Definition, must be non-null; a missing axis
        /// only yields a null version. Re-keying selected members by the pivotable's ID throws if
        /// two keys share an ID.
        /// </summary>
        public ViewConnection(Customer customer, Workspace workspace, Model model, Module module, ViewDefinition viewDefinition, IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<IPivotable, IDimensionMetaData> selectedPageMembers)
            : this(customer.ID, customer.Name, workspace.ID, workspace.Name, model.ID, model.Name, module.ID, module.Name,
            viewDefinition.ID, viewDefinition.Name, viewDefinition.Version, viewDefinition.Definition.RowAxis?.Version,
            viewDefinition.Definition.ColumnAxis?.Version, viewDefinition.Definition.PageAxis?.Version, pageDimensions, rowDimensions,
            colDimensions, selectedPageMembers != null ? selectedPageMembers.ToDictionary(k => k.Key.ID, v => v.Value) : null)
        {
            // Set after chaining because the delegated constructor takes only the definition's
            // scalar fields.
            ViewDefinition = viewDefinition;
        }

        public ViewConnection(string customerId, string customerName, Guid workspaceId, string workSpaceName, Guid modelId,
            string modelName, long moduleId, string moduleName, long viewId, string viewName,
            string viewVersion, string rowVersion, string columnVersion, string pageVersion,
            IDictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions,
            IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions,
            IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<long, IDimensionMetaData> selPageMembersByDimID = null)
            : this()
        {
            CustomerId = customerId;
            CustomerName = customerName;
            WorkspaceId = workspaceId;
            WorkspaceName = workSpaceName;
            ModelId = modelId;
            ModelName = modelName;
            ModuleId = moduleId;
            ModuleName = moduleName;
            ViewId = viewId;
            ViewName = viewName;
            ViewVersion = viewVersion;
            ColumnVersion = columnVersion;
            RowVersion = rowVersion;
            PageVersion = pageVersion;

            // ToDictionary builds new outer maps, so later edits to the caller's maps do not show
            // here, but the member lists themselves stay shared.
            PageDimensions = pageDimensions?.ToDictionary(x => x.Key, x => x.Value);
            RowDimensions = rowDimensions?.ToDictionary(x => x.Key, x => x.Value);
            ColumnDimensions = colDimensions?.ToDictionary(x => x.Key, x => x.Value);

            // With no explicit selection, each page dimension ID maps to its first IsSelected
            // member, or null when none is selected; duplicate dimension IDs make ToDictionary
            // throw.
            ActivePageMemberByDimID = selPageMembersByDimID?.ToDictionary(x => x.Key, x => x.Value)
                                      ?? PageDimensions?.ToDictionary(x => x.Key.ID, y => y.Value.FirstOrDefault(m => m.IsSelected));
        }
        public string ViewVersion { get;  set; }

        public string ColumnVersion { get;  set; }

        public string RowVersion { get;  set; }

        public string PageVersion { get;  set; }
        
        [JsonIgnore]
        public IEnumerable<long> SelectedPagesID => Enumerable.Empty<long>();

        public void ClearDimensionAndMemberData(bool callDataChanged)
        {
            // Afterwards HasDimensionAndMemberData returns false; ActivePageMemberByDimID is left
            // as it was.
            RowDimensions = null;
            ColumnDimensions = null;
            PageDimensions = null;
        }

        /// <summary>
        /// Keeps Id and restores ViewVersion through the initializer, overriding the empty string
        /// passed to the constructor.
        /// </summary>
        public override DorriliaConnection CreateClone()
        {
            return new ViewConnection(
                CustomerId,
                CustomerName,
                WorkspaceId,
                WorkspaceName, ModelId,
                ModelName,
                ModuleId,
                ModuleName,
                ViewId,
                ViewName,
                string.Empty,
                RowVersion,
                ColumnVersion,
                PageVersion,
                PageDimensions,
                RowDimensions,
                ColumnDimensions,
                ActivePageMemberByDimID)
            {
                Id = Id,
                Name = Name,
                ViewVersion = ViewVersion,
                RowVersion = RowVersion,
                ColumnVersion = ColumnVersion,
                PageVersion = PageVersion,
                ViewName = ViewName,
                ViewId = ViewId,
                ViewDefinition = ViewDefinition,
                PersistentViewDefinition = PersistentViewDefinition
            };
        }

        /// <summary>
        /// Unlike CreateClone, leaves Id unset and ViewVersion empty, so the copy shares the view
        /// but not the connection identity or version.
        /// </summary>
        public override DorriliaConnection CreateCopy()
        {
            return new ViewConnection(
                CustomerId,
                CustomerName,
                WorkspaceId,
                WorkspaceName,
                ModelId,
                ModelName,
                ModuleId,
                ModuleName,
                ViewId,
                ViewName,
                string.Empty,
                RowVersion,
                ColumnVersion,
                PageVersion,
                PageDimensions,
                RowDimensions,
                ColumnDimensions,
                ActivePageMemberByDimID)
            {
                Name = Name,
                ViewName = ViewName,
                ViewId = ViewId,
                ViewDefinition = ViewDefinition,
                PersistentViewDefinition = PersistentViewDefinition
            };
        }

        public override string ToString()
        {
            // Yields text such as Budget:'42' for module name Budget and Id 42.
            return String.Format("{0}:'{1}'", ModuleName, Id.ToString());
        }

        public void UpdateData(Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions, IDictionary<IPivotable, IList<IDimensionMetaData>> colDimensions, IDictionary<long, IDimensionMetaData> activePageMemberByDimID, bool callUpdateTrigger)
        {
            // Stores the given dictionaries as they are, without the copying the constructor does,
            // so the caller's later changes show through.
            ActivePageMemberByDimID = activePageMemberByDimID;
            PageDimensions = pageDimensions;
            RowDimensions = rowDimensions;
            ColumnDimensions = colDimensions;
        }
    }
}
