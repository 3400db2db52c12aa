/*
 * Starts a test server in process, signs in against it, and drives the helper that fetches a
 * module's dimensions, members and line items and pivots them by a saved view. It then checks
 * which dimension lands on pages, rows and columns. Every repository shares one authenticated
 * client through the factory delegate, which ignores the workspace ID and cancellation token it is
 * given. The server is stopped in the finally block, so a failed assertion still shuts it down.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Quatavio;
using Dorrilia.Plugins.Data.Quatavio.Repositories;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using RestSharp;
using Xunit;

namespace Dorrilia.Business.Tests
{
    public class ModuleViewGridTests
    {
        [Fact]
        public async Task Module_view_grid_puts_line_items_on_rows_and_time_on_columns()
        {
            var server = new QuatavioServer.Server();
            server.Start(0);
            try
            {
                // Each call builds a fresh client rooted at the extensions path of the server's
                // base address, with Newtonsoft JSON handling application/json responses. The
                // authentication repository gets its own instance, separate from the client that
                // reads data.
                RestClient NewClient()
                {
                    var restClient = new RestClient(new Uri(server.BaseUri, "extensions/0/3/"));
                    restClient.AddHandler("application/json", NewtonsoftJsonSerializer.Instance);
                    return restClient;
                }
                var client = NewClient();
                var authentication = new AuthenticationRepositoryBasic(NewClient());
                // Sign-in must succeed before the token is taken. The first token on TokenStream
                // is attached to the data client, so every later repository call is authenticated.
                Assert.True(await authentication.TryAuthenticate("ada@example.test", "ada-pass-1"));
                client.Authenticate(await authentication.TokenStream.FirstAsync());
                ClientFactory factory = (workspaceID, cancellationToken) => Task.FromResult<IRestClient>(client);
                Guid workspace = Guid.Parse("a1b2c3d4e5f60718293a4b5c6d7e8f90"), model = Guid.Parse("C0FFEE00112233445566778899AABBCC");
                // These IDs must exist on the test server for the reads to return data. north is
                // the one member passed in the array that both reads take.
                long moduleID = 102000000001, viewID = 104000000001, north = 101000000011;

                var dimensionsAndMembers = await ConnectionHelper.GetDimensionsAndMembersAsync(workspace, model, moduleID, new Module { ID = moduleID }, viewID, new[] { north },
                    new DimensionRepository(factory), new DimensionMemberRepository(factory), new LineItemRepository(factory));
                var view = await new ViewRepository(factory).Read(workspace, model, moduleID, viewID, new[] { north });
                // The pivot hands back pages, rows and columns as collections keyed by dimension,
                // each value being that dimension's member list.
                ConnectionHelper.PivotAccordingToView(view, dimensionsAndMembers, out var pages, out var rows, out var columns);

                Assert.Equal(101000000001, pages.Single().Key.ID);
                Assert.Equal(moduleID, rows.Single().Key.ID);
                // Assert.Equal compares sequences element by element, so these checks also fix the
                // order the pivot keeps. Rows are keyed by the module's own ID and hold its line
                // items.
                Assert.Equal(new[] { "Units", "Price", "Revenue", "Comment" }, rows.Single().Value.Select(x => x.Name));
                Assert.Equal(new[] { "Q1 24", "Jan 24", "Feb 24", "Mar 24" }, columns.Single().Value.Select(x => x.Name));
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
