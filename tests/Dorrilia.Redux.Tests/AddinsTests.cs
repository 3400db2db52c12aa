/*
 * Tests reducers as plain functions. Each reducer is called with null state to get its starting
 * slice, fed actions, and its returned state inspected. The root test builds a Store from
 * AppReducer, seeded with AppReducer(null, null), so Dispatch runs that same reducer. Dim makes a
 * dimension of a given type, named "d" plus its ID; for example, Dim(7, "LIST") is named d7.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Addins.Excel.Authentication.Actions;
using Dorrilia.Addins.Excel.Connection;
using Dorrilia.Addins.Excel.Connection.Actions;
using Dorrilia.Addins.Excel.Connection.States;
using Dorrilia.Addins.Excel.Connection.Wizard.Connect;
using Dorrilia.Addins.Excel.Connection.Wizard.Connect.Actions;
using Dorrilia.Addins.Excel.Connection.Wizard.Filter;
using Dorrilia.Addins.Excel.Connection.Wizard.Select;
using Dorrilia.Addins.Excel.Dorrilia.Actions;
using Dorrilia.Addins.Excel.Import.Actions;
using Dorrilia.Addins.Excel.Import.Utils.Api;
using Dorrilia.Addins.Excel.States;
using Quatavio.Service.Client.BModel;
using Xunit;
using AppReducers = Dorrilia.Addins.Excel.Reducers.Reducers;

namespace Dorrilia.Redux.Tests
{
    /// <summary>Dorrilia.Addins.Excel's reducers (root, wizard, connection toggles) through its own store and actions.</summary>
    public class AddinsTests
    {
        static Dimension Dim(long id, string type) => new Dimension(id, "d" + id) { Type = type };

        [Fact]
        public void RootReducerBuildsEverySliceAndStoreDispatchReducesAction()
        {
            // AppReducer(null, null) builds the initial state of every slice, which the later
            // assertions check for the UI, Wizard and Connection slices.
            var store = new Store<AppState>(AppReducers.AppReducer, AppReducers.AppReducer(null, null));
            Assert.False(store.GetState().Ui.ShowOverlay);
            store.Dispatch(new ShowAuthenticateAction());
            Assert.True(store.GetState().Ui.ShowOverlay);
            Assert.NotNull(store.GetState().Wizard.Select);
            Assert.Empty(store.GetState().Connection.Connections);
        }

        [Fact]
        public void ConnectReducerResetsModelAndModuleOnNewWorkspace()
        {
            var ws = Guid.NewGuid();
            // A model is selected first, so the next step can show that choosing a workspace
            // clears it.
            var state = ConnectReducers.ConnectReducer(null, new SelectModelAction(Guid.NewGuid()));
            state = ConnectReducers.ConnectReducer(state, new SelectWorkspaceAction(ws));
            Assert.Equal(ws, state.WorkspaceId);
            Assert.Equal(Guid.Empty, state.ModelId);
            // The module ID is reset to -1, not to 0.
            Assert.Equal(-1, state.ModuleId);
        }

        [Fact]
        public void SelectReducerPutsLineItemsOnRowsTimeOnColumnsRestOnPages()
        {
            // Dimensions are sorted by type: LINEITEM goes to rows, the time dimension name to
            // columns, and LIST to pages.
            var state = SelectReducers.SelectReducer(null, new GetDimensionsSuccessAction(
                new List<Dimension> { Dim(1, "LINEITEM"), Dim(2, QueryResultManager.TimeDimensionName), Dim(3, "LIST") }, new List<Dimension>()));
            Assert.Equal(1, state.RowDimensions.Single().Id);
            Assert.Equal(2, state.ColumnDimensions.Single().Id);
            Assert.Equal(3, state.PageDimensions.Single().Id);
        }

        [Fact]
        public void FilterReducerSelectsAllMembersOnFirstLoadOnly()
        {
            // Dimension 7 must be known from the dimensions load before its members arrive.
            var state = FilterReducers.FilterReducer(null, new GetDimensionsSuccessAction(new List<Dimension> { Dim(7, "LIST") }, new List<Dimension>()));
            var first = new List<DimensionMember> { new DimensionMember { Id = 70 }, new DimensionMember { Id = 71 } };
            state = FilterReducers.FilterReducer(state, new GetMembersSuccessAction(7, first));
            // The second load replaces the available members with 72 alone. The selection made on
            // the first load (70 and 71) stays unchanged.
            state = FilterReducers.FilterReducer(state, new GetMembersSuccessAction(7, new List<DimensionMember> { new DimensionMember { Id = 72 } }));
            Assert.Equal(new long[] { 70, 71 }, state.SelectedMembersByDimensionId[7].Select(m => m.Id));
            Assert.Equal(72, state.MembersByDimensionId[7].Single().Id);
            // Once every dimension's members are in, the wizard is no longer loading.
            Assert.True(FilterReducers.FilterReducer(state, new GetAllMembersSuccessAction()).IsLoaded);
        }

        [Fact]
        public void ToggleFormatAndFormulaFlipTheSelectedConnectionsDisplay()
        {
            var none = new List<Dimension>();
            var connection = new ConnectionModel("c1", "Sales", rowDimensions: none, columnDimensions: none, pageDimensions: none,
                selectedMembersByDimensionId: new Dictionary<long, List<DimensionMember>>(), selectedPagesMemberByDimensionId: new Dictionary<long, DimensionMember>());
            var state = ConnectionReducers.ConnectionReducer(null, new CreateConnectionAction(connection));
            // The toggle actions work on the selected connection, so it has to be selected before
            // they are sent.
            state = ConnectionReducers.ConnectionReducer(state, new SelectConnectionAction("c1"));
            state = ConnectionReducers.ConnectionReducer(state, new ToggleFormatAction());
            state = ConnectionReducers.ConnectionReducer(state, ToggleFormulaActions.EnableFormula());
            var display = state.GetSelectedConnection().DisplayState;
            Assert.False(display.Format);
            Assert.True(display.Formula);
        }
    }
}
