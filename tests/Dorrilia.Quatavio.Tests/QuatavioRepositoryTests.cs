/*
 * Runs the data repositories against an in-process server started on port 0. xUnit builds a new
 * class instance per test, so each test gets its own server, which Dispose stops. SignIn places a
 * token from AuthenticationRepositoryBasic on one shared RestClient. Factory hands that same
 * client to every workspace-scoped repository, so every repository uses that token. Query drives
 * the asynchronous cell-query protocol: start the query, poll its status, then read the result in
 * pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Models.Formatting;
using Dorrilia.Plugins.Data.Quatavio;
using Dorrilia.Plugins.Data.Quatavio.Repositories;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using RestSharp;
using Xunit;

namespace Dorrilia.Quatavio.Tests
{
    /// <summary>The Dorrilia.Plugins.Data.Quatavio repositories against the stand-in server (stubs/QuatavioServer) on a free loopback port.</summary>
    public class QuatavioRepositoryTests : IDisposable
    {
        /// <summary>
        /// Guid.Parse accepts the 32-digit form without hyphens and is case-insensitive. These are
        /// the same workspace and model GUIDs that ImportTests writes with hyphens.
        /// </summary>
        private static readonly Guid Workspace = Guid.Parse("a1b2c3d4e5f60718293a4b5c6d7e8f90"), Model = Guid.Parse("C0FFEE00112233445566778899AABBCC");
        private const long Revenue = 102000000001, Region = 101000000001, North = 101000000011, Time = 190000000001, Jan = 190000000102, Feb = 190000000103;
        private const long Units = 103000000001, RevenueLine = 103000000003;

        private readonly QuatavioServer.Server server = new QuatavioServer.Server();
        private readonly RestClient client;

        public QuatavioRepositoryTests()
        {
            // The server must be started before NewClient runs, because NewClient builds its
            // address from server.BaseUri.
            server.Start(0);
            client = NewClient();
        }

        public void Dispose() => server.Stop();

        /// <summary>
        /// Ignores both the workspace ID and the token and always returns the shared client.
        /// </summary>
        private ClientFactory Factory => (workspaceID, cancellationToken) => Task.FromResult<IRestClient>(client);

        private RestClient NewClient()
        {
            var restClient = new RestClient(new Uri(server.BaseUri, "extensions/0/3/"));
            // Registers the JSON deserializer for responses sent as application/json.
            restClient.AddHandler("application/json", NewtonsoftJsonSerializer.Instance);
            return restClient;
        }

        private async Task<AuthenticationRepositoryBasic> SignIn()
        {
            // The authentication repository gets its own client. Only afterwards does the shared
            // client receive the token, so SignIn must finish before any repository call.
            var authentication = new AuthenticationRepositoryBasic(NewClient());
            Assert.True(await authentication.TryAuthenticate("ada@example.test", "ada-pass-1"));
            client.Authenticate(await authentication.TokenStream.FirstAsync());
            return authentication;
        }

        /// <summary>
        /// The key selector ignores the member, so all members fall into a single group. For
        /// example, Axis(Time, Jan, Feb) gives a group keyed Time holding Jan and Feb. With no
        /// members there is no group, and Single throws.
        /// </summary>
        private static IGrouping<long, long> Axis(long dimension, params long[] members) => members.GroupBy(member => dimension).Single();

        /// <summary>Runs a cell query, polls its status while it waits, and reads the result in pages of 3.</summary>
        private async Task<Dictionary<long, CellData>> Query(params IGrouping<long, long>[] columns)
        {
            var cells = new CellDataRepository(Factory);
            // North is the page filter, and Units and RevenueLine are the row line items. The
            // columns come from the caller.
            var request = new QueryRequest { Pages = new[] { new KeyValuePair<long, long>(Region, North) }, Rows = new[] { Axis(Revenue, Units, RevenueLine) }, Columns = columns };
            var queryID = await cells.Query(Workspace, Model, Revenue, request);
            QueryStatus status;
            while ((status = await cells.GetStatus(Workspace, Model, Revenue, queryID)).QueryCode == QueryCode.Waiting) await Task.Delay(100);
            Assert.Equal(QueryCode.Success, status.QueryCode);
            var result = new List<CellData>();
            // Reads in pages of 3. With CellDataCount 4, the loop reads from skip 0 and then from
            // skip 3, which returns the last cell.
            for (uint skip = 0; skip < status.CellDataCount; skip += 3) result.AddRange(await cells.Read(Workspace, Model, Revenue, queryID, skip, 3).ToList());
            // Keys the cells by Index. A duplicate index would make ToDictionary throw.
            return result.ToDictionary(cell => cell.Index);
        }

        [Fact]
        public async Task SignIn_then_refresh_gives_a_new_token_and_drops_the_old_one()
        {
            var refresher = await SignIn();
            var first = await refresher.TokenStream.FirstAsync();
            // Refreshing with the current token succeeds and pushes a new token. That same old
            // token is then refused.
            Assert.True(await refresher.RefreshAuthentication(first));
            Assert.NotEqual(first.Value, (await refresher.TokenStream.FirstAsync()).Value);
            Assert.False(await refresher.RefreshAuthentication(first));
        }

        [Fact]
        public async Task A_workspace_client_asked_for_while_the_listing_runs_is_its_data_centers()
        {
            // Sends the first workspace to a different base URL, so the repository has to build a
            // client of its own rather than reuse the listing client.
            server.Data.Workspaces[0].DataCenterInfo["serviceBaseUrl"] = server.BaseUri + "eu";
            var repository = new WorkspaceClientRepository(client, url => NewClient(), await SignIn(), "/extensions/0/3/");

            // Not awaited, so the second request is made while the first is still pending. Both
            // must end with the same client instance.
            var first = repository.GetWorkspaceClient(Workspace);
            var second = await repository.GetWorkspaceClient(Workspace);

            Assert.NotSame(client, second);
            Assert.Same(await first, second);
        }

        [Fact]
        public async Task Reads_workspaces_models_modules_line_items_and_members()
        {
            await SignIn();
            // SingleAsync asserts that exactly one workspace and one model are listed.
            var workspace = await new WorkspaceRepository(client).Read().SingleAsync();
            var model = await new ModelRepository(Factory).Read(workspace.ID).SingleAsync();
            var module = (await new ModuleRepository(Factory).Read(workspace.ID, model.ID).ToList()).Single(m => m.Name == "Revenue");
            var lineItems = await new LineItemRepository(Factory).Read(workspace.ID, model.ID, module.ID).ToList();
            var months = await new DimensionMemberRepository(Factory).Read(workspace.ID, model.ID, module.ID, module.Dimensions.Single(d => d.Name == "Time").ID).ToList();

            Assert.Equal(new[] { "Units", "Price", "Revenue", "Comment" }, lineItems.Select(lineItem => lineItem.Name));
            Assert.Equal(DataType.Text, lineItems[3].Format.DataType);
            Assert.Equal(new[] { "Q1 24", "Jan 24", "Feb 24", "Mar 24" }, months.Select(member => member.Name));
            Assert.True(months[0].IsAggregate);
        }

        [Fact]
        public async Task Query_result_is_row_major_with_writable_flags_per_line_item()
        {
            await SignIn();
            var cells = await Query(Axis(Time, Jan, Feb));

            // Two row line items by two months gives 4 cells.
            Assert.Equal(4, cells.Count);
            // Indexes are row-major: index = row × 2 + column. Index 1 is row 0 (Units) at column
            // 1 (Feb).
            Assert.Equal(135.0, Convert.ToDouble(cells[1].Value)); // Units, Feb 24
            Assert.True(cells[1].IsWritable);
            // Index 2 is row 1 (RevenueLine) at column 0 (Jan). It is derived, so it is not
            // writable.
            Assert.Equal(120 * 9.5, Convert.ToDouble(cells[2].Value)); // Revenue = Units * Price, Jan 24
            Assert.False(cells[2].IsWritable);
        }

        [Fact]
        public async Task Write_back_applies_good_cells_reports_bad_ones_and_is_read_again()
        {
            await SignIn();
            var writeback = new PagedWritebackRepository(Factory);
            var mutation = new PagedMutationRequest {
                Dimensions = new[] { Region, Time, Revenue },
                MutationCells = new[] {
                    new PagedMutationCell { DimensionMembers = new[] { North, Jan, Units }, OldValue = 120.0, NewValue = 200.0 },
                    new PagedMutationCell { DimensionMembers = new[] { North, Feb, Units }, OldValue = 135.0, NewValue = "many" }
                }
            };
            // One cell has a valid numeric value. The other has a string where a number is
            // expected.
            var queryID = await writeback.Query(Workspace, Model, Revenue, mutation, 1, 2);
            var status = await writeback.GetStatus(Workspace, Model, Revenue, queryID);
            var errors = await writeback.Read(Workspace, Model, Revenue, queryID).ToList();
            var cells = await Query(Axis(Time, Jan, Feb));

            // A single bad cell is enough to make the whole mutation report MutationInvalid.
            Assert.Equal(QueryCode.MutationInvalid, status.QueryCode);
            // Only the bad cell appears in the error list.
            Assert.Equal(CellMutationErrorCode.ValueTypeMismatch, errors.Single().Code);
            // The good cell was applied anyway, the bad one kept its old value, and the derived
            // Revenue cell was recomputed from the new Units value.
            Assert.Equal(200.0, Convert.ToDouble(cells[0].Value));
            Assert.Equal(135.0, Convert.ToDouble(cells[1].Value));
            Assert.Equal(200 * 9.5, Convert.ToDouble(cells[2].Value));
        }
    }
}
