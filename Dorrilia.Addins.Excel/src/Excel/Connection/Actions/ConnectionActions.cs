/*
 * Static factory methods that build the action objects describing changes to connection state.
 * Most of them pass their arguments straight into the matching action's constructor.
 * CreateConnection does more: it derives each page dimension's selected member, strips characters
 * from the name, fills in a missing id, and copies the caller's collections into a new
 * ConnectionModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dorrilia.Addins.Excel.Connection.States;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Connection.Actions
{
    public static class ConnectionActions
    {
        public static ReloadConnectionDimensionsAction ReloadConnectionDimensions(
            string connectionId,
            List<Dimension> rowDims,
            List<Dimension> colDims,
            List<Dimension> pageDims)
        {
            return new ReloadConnectionDimensionsAction(connectionId, rowDims, colDims, pageDims);
        }

        public static ReloadConnectionMembersAction ReloadConnectionMembers(
            string connectionId,
            IDictionary<long, List<DimensionMember>> mbrsByDimId,
            IDictionary<long, List<DimensionMember>> selectedMbrsByDimId,
            IDictionary<long, DimensionMember> selectedPageMbrsByDimId)
        {
            return new ReloadConnectionMembersAction(connectionId, mbrsByDimId, selectedMbrsByDimId, selectedPageMbrsByDimId);
        }

        public static LoadConnections LoadConnections(List<ConnectionModel> connections)
        {
            return new LoadConnections(connections);
        }

        public static PersistConnectionAction PersistConnection(ConnectionModel conn, string sheetName)
        {
            return new PersistConnectionAction(conn, sheetName);
        }

        /// <summary>
        /// Runs of forbidden characters become a single space, so "a[*]b" turns into "a b". A null
        /// name makes the regex call throw, and format and formula must both have values because
        /// their .Value is read.
        /// </summary>
        public static CreateConnectionAction CreateConnection(
            string id = null,
            string name = null,
            Guid? workspaceId = default(Guid?),
            Guid? modelId = default(Guid?),
            long? moduleId = default(long?),
            List<string> startingCell = null,
            List<Dimension> rowDimensions = null,
            List<Dimension> columnDimensions = null,
            List<Dimension> pageDimensions = null,
            List<Dimension> externalDimensions = null,
            IDictionary<long, List<DimensionMember>> externalMembersByDimensionId = null,
            IDictionary<long, List<DimensionMember>> membersByDimensionId = null,
            IDictionary<long, List<DimensionMember>> selectedMembersByDimensionId = null,
            bool? format = default(bool?),
            bool? formula = default(bool?),
            List<string> sheets = null,
            string serverUrl = null)
        {
            // Each page dimension maps to the first member of its selected list. For example, if
            // page dimension 7 has selected members [m3, m5], the entry is 7 → m3.
            IDictionary<long, DimensionMember> pageMbrsByDimId =
                new Dictionary<long, DimensionMember>();
            // pageDimensions must not be null, and every page dimension id must be a key in
            // selectedMembersByDimensionId, or the lookup below throws KeyNotFoundException.
            foreach (Dimension pDim in pageDimensions)
            {
                long pageDimId = pDim.Id;
                List<DimensionMember> selectedMbrs = selectedMembersByDimensionId[pageDimId];
                // A page dimension with an empty selection gets no entry at all, rather than a
                // null member.
                if (selectedMbrs.Any())
                {
                    pageMbrsByDimId.Add(pageDimId, selectedMbrs.First());
                }
            }

            // Remove any characters that cannot be used as a sheet title
            name = Regex.Replace(name, @"[\[\]\\\/\*\:\?]+", " ");
            // Only a null id is replaced with a fresh GUID string; an empty string is kept as
            // given.
            id = id ?? Guid.NewGuid().ToString();

            // The dimension lists and dictionaries are shallow-copied, so later changes to the
            // caller's collections do not change the model. Inner member lists are copied only for
            // the selected members. The model starts with the false flag, an empty DisplayState,
            // and an empty sheet list when sheets is null.
            return new CreateConnectionAction(new ConnectionModel(
                id,
                name,
                workspaceId,
                modelId,
                moduleId,
                rowDimensions.Select(x => x).ToList(),
                columnDimensions.Select(x => x).ToList(),
                pageDimensions.Select(x => x).ToList(),
                membersByDimensionId.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
                selectedMembersByDimensionId.ToDictionary(
                    kvp => kvp.Key, kvp => kvp.Value.Select(x => x).ToList()),
                pageMbrsByDimId.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
                false,
                new DisplayState(new List<string>(), new List<string>(), string.Empty, format.Value, formula.Value),
                startingCell,
                null,
                null,
                sheets ?? new List<string>(),
                null,
                null,
                null,
                null,
                serverUrl));
        }

        public static SelectConnectionAction SelectConnection(string connectionId)
        {
            return new SelectConnectionAction(connectionId);
        }
    }
}
