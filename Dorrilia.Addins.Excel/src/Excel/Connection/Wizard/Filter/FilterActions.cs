/*
 * Builds the Redux-style actions for the connection wizard's filter step: loading dimension
 * members and line items from the Quatavio service, rebuilding an existing connection's member
 * lists, and toggling member selection and panel expansion. The async thunks read the store, call
 * the synchronous request helpers, and dispatch success or failure actions that reducers then
 * apply. The request helpers block on the service call and return the fetched list, or null after
 * any failure, so callers can combine results before dispatching. Simple factories wrap the
 * selection and panel actions, whose Equals overrides compare their field values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Dorrilia;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Connection.Wizard.States;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Redux;
using Quatavio.Service.Client;
using Quatavio.Service.Client.BModel;
using log4net;
using Newtonsoft.Json;
using Ninject;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Filter
{
    public static class FilterActions
    {
        /// <summary>
        /// The returned thunk reads the wizard's cancellation token source from the current state
        /// at the time it runs, not when the thunk is created. The members are delivered through
        /// the dispatch made inside the helper, and its return value is ignored here.
        /// </summary>
        public static AsyncAction<AppState> GetMembers(Guid wsId, Guid modelId, long moduleId, long dimensionId)
        {
            return async (dispatch, getState) =>
            {
                try
                {
                    var wizardState = getState().Wizard;
                    SendGetMembersHttpRequest(dispatch, wsId, modelId, moduleId, dimensionId, wizardState.CancelApiCallsTokenSrc.Token);

                }
                catch (Exception e)
                {
                    // Any exception thrown while reading state or starting the request is logged
                    // and turned into a failed action carrying only the exception message.
                    log.Error("Error getting Members: ", e);
                    dispatch(new GetMembersFailedAction(e.Message));
                }
            };
        }

        /// <summary>
        /// Blocks the calling thread until the service responds, dispatches a success or failure
        /// action itself, and also returns the list so RefreshConnectionMembers can merge several
        /// dimensions. It returns null only when an exception is caught.
        /// </summary>
        public static List<DimensionMember> SendGetMembersHttpRequest(Dispatcher dispatch, Guid wsId, Guid modelId, long moduleId, long dimensionId, System.Threading.CancellationToken token)
        {
                try
                {
                    var blockingResponse = DorriliaActions.ExecuteAsync(() =>
                    {
                        // The client is resolved from the Ninject kernel on each call. The
                        // cancellation token passed to it is read from the store's wizard state
                        // inside the delegate.
                        var quatavioClient = Store.NinjectKernel.Get<IQuatavioServiceClient>();
                        return  quatavioClient.GetDimensionMembers(wsId, modelId, moduleId, dimensionId,
                            Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token);
                    }).Result;
                

                    if (blockingResponse.Status == ClientStatus.Success)
                    {
                        // Replaces Name with Label wherever a label exists. For example, a member
                        // with Name "m1" and Label "Jan 24" ends up named "Jan 24", while one with
                        // an empty Label keeps "m1".
                        blockingResponse.Item.ForEach(m =>
                        {
                            if (!string.IsNullOrEmpty(m.Label))
                            {
                                m.Name = m.Label;
                            }
                        });

                        dispatch(new GetMembersSuccessAction(dimensionId, blockingResponse.Item));
                    }
                    else
                    {
                        log.Error($"Error getting members for a dimensionId {wsId}/{modelId}/{moduleId}/{dimensionId}, Call Returned status {blockingResponse.Status} with Message {blockingResponse.Message}");
                        dispatch(new GetMembersFailedAction(blockingResponse.Message));
                    }

                    // On a non-success status this still returns whatever Item the response
                    // carried, after the failure action has been dispatched.
                    return blockingResponse.Item;

                }
                catch (Exception e)
                {
                    log.Error("Error getting Members: ", e);
                    dispatch(new GetMembersFailedAction(e.Message));
                }
                
            return null;
        }
        /// <summary>
        /// Follows the same blocking pattern as SendGetMembersHttpRequest but dispatches nothing on
        /// success. The caller receives the line items and decides what to do with them. Failures
        /// are reported with the members-failed action type.
        /// </summary>
        public static List<LineItem> SendGetLineItemsHttpRequest(Dispatcher dispatch, Guid wsId, Guid modelId, long moduleId,
            System.Threading.CancellationToken token)
        {
            try
            {
                var blockingResponse = DorriliaActions.ExecuteAsync(() =>
                {
                    var quatavioClient = Store.NinjectKernel.Get<IQuatavioServiceClient>();
                    return quatavioClient.GetLineItems(wsId, modelId, moduleId, Store.Instance.GetState().Wizard.CancelApiCallsTokenSrc.Token);
                }).Result;

                if (blockingResponse.Status == ClientStatus.Success)
                {
                    blockingResponse.Item.ForEach(m =>
                    {
                        if (!string.IsNullOrEmpty(m.Label))
                        {
                            m.Name = m.Label;
                        }
                    });

                }
                else
                {
                    log.Error($"Error getting lineitems for a moduleId {wsId}/{modelId}/{moduleId}, Call Returned status {blockingResponse.Status} with Message {blockingResponse.Message}");
                    dispatch(new GetMembersFailedAction(blockingResponse.Message));
                }

                return blockingResponse.Item;

            }
            catch (Exception e)
            {
                log.Error("Error getting Members: ", e);
                dispatch(new GetMembersFailedAction(e.Message));
            }

            return null;
        }

        /// <summary>
        /// The ids are captured when the thunk is built, while the dimension lists and selections
        /// are read from the same connection object when it runs. The request helpers catch their
        /// own exceptions, so a failed dimension leaves no entry in the maps instead of aborting
        /// the refresh.
        /// </summary>
        public static AsyncAction<AppState> RefreshConnectionMembers(Connection.States.ConnectionModel connection)
        {
            var wsId = connection.WorkspaceId;
            var modelId = connection.ModelId;
            var moduleId = connection.ModuleId;

            return async (dispatch, getState) =>
            {
                // Row, column and page dimensions are handled in that order. An id listed on more
                // than one axis is fetched again, and its map entries are overwritten.
                List<long> dimensionIds = new List<long>();
                dimensionIds.AddRange(connection.RowDimensionIds);
                dimensionIds.AddRange(connection.ColumnDimensionIds);
                dimensionIds.AddRange(connection.PageDimensionIds);

                // First get all the members
                IDictionary<long, List<DimensionMember>> membersByDimensionId = new Dictionary<long, List<DimensionMember>>();
                IDictionary<long, List<DimensionMember>> selectedMembersByDimensionId = new Dictionary<long, List<DimensionMember>>();
                IDictionary<long, DimensionMember> selectedMemberByPageDimensionId = new Dictionary<long, DimensionMember>();

                foreach (var dimensionId in dimensionIds)
                {
                    List<DimensionMember> members = null;
                    // A dimension whose id equals the module id stands for the module's line
                    // items. Those are fetched separately and converted into DimensionMember
                    // objects so both kinds share the same maps.
                    if (dimensionId != moduleId)
                    {
                        members = SendGetMembersHttpRequest(dispatch, wsId, modelId, moduleId, dimensionId, System.Threading.CancellationToken.None);
                    }
                    else
                    {
                        var lineItems = SendGetLineItemsHttpRequest(dispatch, wsId, modelId, moduleId, System.Threading.CancellationToken.None);
                        if (lineItems != null)
                        {

                            members = lineItems.Select(x => new DimensionMember() { Id = x.Id, Name = x.Name, Parent = x.ParentID, Label = x.Label }).ToList();
                        }
                    }

                    if (members != null)
                    {

                        // Check for defunct selected members
                        var selectedMemberIds = connection.SelectedMemberIdsByDimensionId[dimensionId];
                        var fetchMemberAsId = members.Select(x => x.Id);
                        // A selected id is defunct when no fetched member has it. For example,
                        // selected {1, 2, 5} against fetched {1, 2} yields {5}, and a leaf
                        // placeholder named "Unavailable" is appended for it so the selection
                        // stays visible.
                        var defunctSelectMemberIds = selectedMemberIds.Where(p => !fetchMemberAsId.Any(p2 => p2 == p));
                        if (defunctSelectMemberIds.Any())
                        {
                            foreach (var deadMemberId in defunctSelectMemberIds)
                            {
                                members.Add(new DimensionMember()
                                {
                                    Id = deadMemberId, Name = "Unavailable", Leaf = true
                                });
                            }
                        }

                            membersByDimensionId[dimensionId] = members;

                        //// Select the selected ones
                        var selectedMemberMap = connection.SelectedMemberIdsByDimensionId[dimensionId];
                        // ToDictionary throws on duplicate member ids. Because placeholders are
                        // added only for ids absent from the fetch, every selected id is found in
                        // this map and keeps its original selection order.
                        var memberMap = members.ToDictionary(x => x.Id, x => x);
                        var selectedMembers = selectedMemberMap.Where(x => memberMap.ContainsKey(x)).Select(x => memberMap[x]).ToList();
                        selectedMembersByDimensionId[dimensionId] = selectedMembers;
                    }
                }

                // And then get the selected members
                foreach (var dimensionId in connection.PageDimensionIds)
                {
                    // Each page dimension has a single selected member. It starts as an
                    // "Unavailable" placeholder in case its members were never fetched.
                    var selectedPageMemberId = connection.SelectedPagesMemberIdsByDimensionId[dimensionId];
                    var selectedPageMember = new DimensionMember()
                    {
                        Id = selectedPageMemberId,
                        Name = "Unavailable",
                        Leaf = true
                    };
                    if (membersByDimensionId.ContainsKey(dimensionId))
                    {
                        // When the dimension's members were fetched, the placeholder is replaced
                        // by the matching member. If the fetched list lacks that id, the
                        // placeholder is kept.
                        selectedPageMember = membersByDimensionId[dimensionId].FirstOrDefault(m => m.Id == selectedPageMemberId) ?? selectedPageMember;
                    }
                    selectedMemberByPageDimensionId[dimensionId] = selectedPageMember;
                }

                // All three maps are handed to one reload action, so the connection is updated in
                // a single dispatch even when some dimensions failed and are missing.
                dispatch(ConnectionActions.ReloadConnectionMembers(connection.Id, membersByDimensionId, selectedMembersByDimensionId, selectedMemberByPageDimensionId));
            };
        }

        /// <summary>
        /// Loads members for every filter dimension plus any external dimensions, one request at a
        /// time, then signals that all loads have finished.
        /// </summary>
        public static AsyncAction<AppState> GetMembersOfDimensions()
        {
            return async (dispatch, getState) =>
            {
                try
                {
                    var appState = getState();

                    var dimensionIds = appState.Wizard.Filter.Dimensions.Select(dim => dim.Id).ToList();
                    if (appState.Wizard.Filter.ExternalDimensions != null)
                    {
                        dimensionIds.AddRange(appState.Wizard.Filter.ExternalDimensions.ConvertAll(d => d.Id));
                    }
                    // These are nullable, and the .Value reads below throw when no workspace,
                    // model or module was chosen. That exception ends the loop and is only logged,
                    // so the all-members success action is not sent.
                    Guid? wId = appState.Wizard.Connect.WorkspaceId;
                    Guid? modelId = appState.Wizard.Connect.ModelId;
                    long? moduleId = appState.Wizard.Connect.ModuleId;



                    foreach (var dimensionId in dimensionIds)
                    {
                        // Each dimension's thunk is dispatched through the store singleton and
                        // awaited before the next one starts. Failures for a single dimension are
                        // reported by that thunk's own failed action and do not stop the loop.
                        await Store.Instance.Dispatch(GetMembers(wId.Value, modelId.Value, moduleId.Value, dimensionId));
                    }
                    dispatch(new GetAllMembersSuccessAction());
                }
                catch (Exception ex)
                {
                    log.Error("Error getting Members of Dimension: ", ex);
                }


            };
        }

        /// <summary>
        /// SelectMember and DeselectMember build the same action type and differ only in the
        /// selected flag. The memberIds list is stored as given.
        /// </summary>
        public static SelectMemberAction SelectMember(long id, List<long> memberIds)
        {
            return new SelectMemberAction(id, true, memberIds);
        }
        public static SelectMemberAction DeselectMember(long id, List<long> memberIds)
        {
            return new SelectMemberAction(id, false, memberIds);
        }

        public static SelectAllMembersAction SelectAllMembers(long dimensionId)
        {
            return new SelectAllMembersAction(dimensionId, true);
        }
        public static SelectAllMembersAction DeselectAllMembers(long dimensionId)
        {
            return new SelectAllMembersAction(dimensionId, false);
        }

        /// <summary>
        /// The dimension id is passed as a string here, unlike the numeric ids used by the other
        /// filter actions.
        /// </summary>
        public static ExpandPanelAction ExpandPanel(string dimensionId)
        {
            return new ExpandPanelAction(dimensionId);
        }

        /// <summary>
        /// The logger is named after the declaring class, found through reflection on the field
        /// initializer's method.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()
                .DeclaringType);
    }

    /// <summary>
    /// Carries a selection change for a list of member ids within the item identified by Id.
    /// Selected is true for select and false for deselect.
    /// </summary>
    public class SelectMemberAction : Actions.IFilterAction
    {
        public long Id { get; private set; }
        public bool Selected { get; private set; }
        public List<long> MemberIds { get; private set; }

        public SelectMemberAction(long id, bool selected, List<long> memberIds)
        {
            Id = id;
            Selected = selected;
            MemberIds = memberIds;
        }

        /// <summary>
        /// Two actions are equal only when they have the same concrete type, Id and flag, and
        /// MemberIds hold the same ids in the same order. For example, [3, 4] and [4, 3] are not
        /// equal. SequenceEqual throws if either list is null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            if (((SelectMemberAction)obj).Id.Equals(Id))
            {
                if (((SelectMemberAction) obj).Selected.Equals(Selected))
                {
                    return ((SelectMemberAction) obj).MemberIds.SequenceEqual(MemberIds);
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Names the dimension panel to expand, identified by its string id.
    /// </summary>
    public class ExpandPanelAction : Actions.IFilterAction
    {
        public string DimensionId { get; private set; }

        public ExpandPanelAction(string dimensionId)
        {
            DimensionId = dimensionId;
        }

        /// <summary>
        /// Compares the dimension ids with ordinal string equality. It throws if the other action's
        /// DimensionId is null.
        /// </summary>
        public override bool Equals(object obj)
        {

            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return ((ExpandPanelAction)obj).DimensionId.Equals(DimensionId);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Selects or clears every member of one dimension, depending on the Selected flag.
    /// </summary>
    public class SelectAllMembersAction : Actions.IFilterAction
    {
        public long DimensionId { get; private set; }
        public bool Selected { get; private set; }

        public SelectAllMembersAction(long dimensionId, bool selected)
        {
            DimensionId = dimensionId;
            Selected = selected;
        }

        /// <summary>
        /// Equal only when both the dimension id and the selected flag match on an action of the
        /// same concrete type.
        /// </summary>
        public override bool Equals(object obj)
        {

            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            if (((SelectAllMembersAction)obj).DimensionId.Equals(DimensionId))
            {
                return ((SelectAllMembersAction)obj).Selected.Equals(Selected);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
