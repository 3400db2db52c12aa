/*
 * Holds the customer, workspace, model, module and view that a connection points at, plus the
 * dimension data split into page, row and column axes. PivotAccordingToView takes dimensions with
 * their member lists and sorts them onto the three axes named by a view definition.
 * ReadDefaultPageMembersFromView takes the page part of that result and picks one member per page
 * dimension: the view's selected member, or else the first member. Both static methods log and
 * throw ArgumentNullException on null arguments, using a single logger shared by the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dorrilia.Plugins.Data;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using Newtonsoft.Json;
using Page = Dorrilia.Plugins.Data.Models.ViewDefinition.Page;

namespace Dorrilia.Office.AddIn.Classes.Connections
{
    public class DorriliaConnection
    {
        /// <summary>
        /// Set to 1 by the constructors until a caller overrides it.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        public string ApiUrl { get; set; }

        public string CustomerId { get; set; }
        public string CustomerName { get; set; }

        public Guid WorkspaceId { get; set; }
        public string WorkspaceName { get; set; }

        public Guid ModelId { get; set; }
        public string ModelName { get; set; }

        public long ModuleId { get; set; }
        public string ModuleName { get; set; }

        public long ViewId { get; set; }
        public string ViewName { get; set; }

        public virtual DorriliaConnection CreateCopy()
        {
            return null;
        }

        /// <summary>
        /// The base version always reports true; subclasses may override it.
        /// </summary>
        public virtual bool HasDimensionAndMemberData()
        {
            return true;
        }

        public virtual DorriliaConnection CreateClone()
        {
            return null;
        }

        /// <summary>
        /// Key: IDimensionTypeMetaData.ID
        /// Value: Member
        /// </summary>
        public IDictionary<long, IDimensionMetaData> ActivePageMemberByDimID { get; set; }

        /// <summary>
        /// The three axis maps are excluded from JSON serialization, while ActivePageMemberByDimID
        /// above is included.
        /// </summary>
        [JsonIgnore]
        public IDictionary<IPivotable, IList<IDimensionMetaData>> PageDimensions { get; set; }

        [JsonIgnore]
        public IDictionary<IPivotable, IList<IDimensionMetaData>> RowDimensions { get; set; }

        [JsonIgnore]
        public IDictionary<IPivotable, IList<IDimensionMetaData>> ColumnDimensions { get; set; }

        /// <summary>
        /// Static so that the static pivot helpers can log, and shared by every instance.
        /// </summary>
        private static ILoggingProxy _log = new LoggingFactory<DorriliaConnection>().Create();

        public DorriliaConnection()
        {
            // Defaults give a new connection Id 1 and Name "unknown" before any setter runs.
            Id = 1;
            Name = "unknown";
        }

        /// <summary>
        /// Chains to the parameterless constructor so the Id and Name defaults still apply.
        /// </summary>
        public DorriliaConnection(string apiUrl) : this()
        {
            ApiUrl = apiUrl;
        }

        public DorriliaConnection Clone()
        {
            return null;
        }

        /// <summary>
        /// Builds one comma-terminated line with no spaces between fields, e.g. "Connection Name:
        /// unknown,Connection Id: 1,Url: ,...". ViewId and ViewName are not included.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Connection Name: {0},", Name);
            sb.AppendFormat("Connection Id: {0},", Id);
            sb.AppendFormat("Url: {0},", ApiUrl);
            sb.AppendFormat("Customer: {0}={1},", CustomerId, CustomerName);
            sb.AppendFormat("Workspace: {0}={1},", WorkspaceId, WorkspaceName);
            sb.AppendFormat("Model: {0}={1},", ModelId, ModelName);
            sb.AppendFormat("Module: {0}={1},", ModuleId, ModuleName);

            return sb.ToString();
        }

        /// <summary>
        /// Given a ViewDefinition, a dictionary of key:value=IPivotable:IList[IDimensionMetaData], pivot into a
        /// Page, Rows, and Columns structure based on the View configuration of the ViewDefinition.
        /// </summary>
        public static void PivotAccordingToView(
            ViewDefinition viewDefinition,
            Dictionary<IPivotable, IList<IDimensionMetaData>> dimensionsAndMembers,
            out Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions,
            out Dictionary<IPivotable, IList<IDimensionMetaData>> rowDimensions,
            out Dictionary<IPivotable, IList<IDimensionMetaData>> columnDimensions
        )
        {
            // The input is re-keyed by IPivotable.ID, so two keys with the same ID make
            // ToDictionary throw. Each axis then keeps only the IDs found in the input, in the
            // order the view lists them. Unknown IDs are dropped, a missing axis gives an empty
            // dictionary, and an ID repeated on one axis throws on the duplicate key.
            if (viewDefinition == null)
            {
                _log.Error("DorriliaConnection viewDefinition is null");
                throw new ArgumentNullException(nameof(viewDefinition));
            }

            // Checked before re-keying, because ToDictionary cannot run on null.
            if (dimensionsAndMembers == null)
            {
                _log.Error("DorriliaConnection dimensionMembers is null");
                throw new ArgumentNullException(nameof(dimensionsAndMembers));
            }

            // Flatten dimensions query into a dictionary for easier access.
            Dictionary<long, KeyValuePair<IPivotable, IList<IDimensionMetaData>>> dimensionAndMembersByID =
                dimensionsAndMembers.ToDictionary(x => x.Key.ID, x => x);

            // Set Pages dimensions.
            pageDimensions = (viewDefinition.Definition.PageAxis?.Pages ?? new Page[0])
                .Where(page => dimensionAndMembersByID.ContainsKey(page.DimensionID))
                .Select(page => dimensionAndMembersByID[page.DimensionID])
                .ToDictionary(x => x.Key, x => x.Value);

            // Set Row axis.
            rowDimensions = (viewDefinition.Definition.RowAxis?.DimensionIDs ?? new long[0])
                .Where(rowDimensionID => dimensionAndMembersByID.ContainsKey(rowDimensionID))
                .Select(rowDimensionID => dimensionAndMembersByID[rowDimensionID])
                .ToDictionary(x => x.Key, x => x.Value);

            // Set Column axis.
            columnDimensions = (viewDefinition.Definition.ColumnAxis?.DimensionIDs ?? new long[0])
                .Where(colDimensionID => dimensionAndMembersByID.ContainsKey(colDimensionID))
                .Select(colDimensionID => dimensionAndMembersByID[colDimensionID])
                .ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Gets the Dimensions and their selected member based on the pageDimensions and the viewDefinition, which should be set prior.
        /// Return value is a KV of Key = IDimension, Value = the member selected for it.
        /// </summary>
        public static Dictionary<IPivotable, IDimensionMetaData> ReadDefaultPageMembersFromView(ViewDefinition viewDefinition,
            Dictionary<IPivotable, IList<IDimensionMetaData>> pageDimensions)
        {
            if (viewDefinition == null)
            {
                _log.Error("DorriliaConnection viewDefinition is null");
                throw new ArgumentNullException(nameof(viewDefinition));
            }

            if (pageDimensions == null)
            {
                _log.Error("DorriliaConnection pageDimensions is null");
                throw new ArgumentNullException(nameof(pageDimensions));
            }

            // Filled only for page dimensions that appear both in the view and in pageDimensions.
            var pageMembrs  = new Dictionary<IPivotable, IDimensionMetaData>();

            // Maps each page dimension ID to its selected member ID. This is null when PageAxis or
            // Pages is null, and it throws if Pages repeats a DimensionID.
            var pageDimensionSelectionsDict = viewDefinition.Definition.PageAxis?.Pages?.ToDictionary(k => k.DimensionID, v => v.SelectedDimensionMemberID);
            // A view without page selections yields an empty result rather than an error.
            if (pageDimensionSelectionsDict == null)
            {
                return pageMembrs;
            }

            foreach (KeyValuePair<Int64, Int64> entry in pageDimensionSelectionsDict)
            {
                // Linear search of the keys by ID, because the dictionary is keyed by IPivotable
                // objects, not by ID.
                var pKey = pageDimensions?.Keys.FirstOrDefault(k=>k.ID == entry.Key);

                // add if the pageDimension we just received exists in the supplied collection
                if (pKey != null)
                {
                    // if an item is unselected then the value will not be in pivot collection, in this instance the first item of the collection for pivot is the default
                    IDimensionMetaData pValue = pageDimensions[pKey]?.FirstOrDefault(m => ((IDimensionDataType)m).ID == entry.Value);
                    // The selected member is missing when it was never chosen or is not in the
                    // list. For example, with selection 42 and members 7 and 9, member 7 is used.
                    // The cast above throws if a member does not implement IDimensionDataType.
                    if (pValue == null)
                    {
                        // A null or empty member list leaves pValue null, and the dimension is
                        // still added with a null value.
                        if (pageDimensions[pKey]?.Any() == true)
                            pValue = pageDimensions[pKey][0];
                    }
                
                    pageMembrs.Add(pKey, pValue);
                }
            }

            // May hold fewer entries than the view has pages, since dimensions not found in
            // pageDimensions are skipped.
            return pageMembrs;   
        }
    }
}
