/*
 * Writes cell changes to a module in pages and then reads back their outcome; the intended order
 * of calls is Query, GetStatus, Read. Query splits the cells into partition-sized bodies. It posts
 * the first body to open a mutation query, posts the rest in parallel under the returned query id,
 * and finally posts a submit body; a single body is posted once with submit set. GetStatus fetches
 * the query's status, and Read pages through the per-cell errors. Query and GetStatus throw the
 * exception from IsOk on any status other than 200.
 */
using Dorrilia.CoreLib.Linq;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using static System.Linq.Enumerable;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    public class PagedWritebackRepository : IPagedWritebackRepository, IPaginatedReader<Guid, Guid, long, Guid, CellError>
    {
        #region constants

        /// <summary>
        /// Cells per request body and the number of concurrent page posts, both used by the shorter
        /// Query overload.
        /// </summary>
        internal const int DefaultPartitionSize = 25000;
        internal const int DefaultDegreeOfParallelism = 16;
        internal const string PagedFirstMutationUrl = "workspaces/{0}/models/{1}/modules/{2}/mutation/paged"; // no queryID, so POST
        internal const string PagedMutationUrl = "workspaces/{0}/models/{1}/modules/{2}/mutation/paged/{3}"; // queryID at the end, so POST to PagedMutationUrl
        internal const string MutationStatusUrl = "workspaces/{0}/models/{1}/modules/{2}/mutation/{3}/status?includeMetrics=true&limit=0"; // queryID at the end, so GET 
        internal const string MutationResultUrl = "workspaces/{0}/models/{1}/modules/{2}/mutation/{3}/status"; // queryID at the end, so GET
        internal const string MutationGroupedResultUrl = "workspaces/{0}/models/{1}/modules/{2}/mutation/{3}/result/paged"; // queryID at the end, so GET

        #endregion

        private readonly ClientFactory WorkspaceClientFactory;

        #region helper methods

        /// <summary>
        /// A bool formats as True or False, giving ?submit=True or ?submit=False.
        /// </summary>
        private static string IsSubmitToQueryString(bool isSubmit) =>
            $"?submit={isSubmit}";

        public PagedWritebackRepository(ClientFactory workspaceClientFactory)
        {
            if (workspaceClientFactory == null)
            {
                throw new ArgumentNullException(nameof(workspaceClientFactory));
            }

            WorkspaceClientFactory = workspaceClientFactory;
        }

        #endregion



        //
        // Step 1: Write request
        //
        public async Task<Guid> Query(Guid workspaceID, Guid modelID, long moduleID, PagedMutationRequest mutationRequest, CancellationToken cancellationToken = default) =>
            await Query(workspaceID, modelID, moduleID, mutationRequest, DefaultPartitionSize, DefaultDegreeOfParallelism, cancellationToken);

        /// <summary>
        /// Checks the arguments, builds all the bodies once, then takes either a single-post path
        /// or an open, fill, submit sequence. It returns the ID from the last response it receives.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "<Pending>")]
        public async Task<Guid> Query(Guid workspaceID, Guid modelID, long moduleID, PagedMutationRequest mutationRequest, int partitionSize, int maxDegreeOfParallelism, CancellationToken cancellationToken = default)
        {
            if (mutationRequest == null)
                throw new ArgumentNullException(nameof(mutationRequest));
            if (mutationRequest.Dimensions == null || !mutationRequest.Dimensions.Any())
                throw new ArgumentException(nameof(mutationRequest.Dimensions));
            if (partitionSize < 1)
                throw new ArgumentOutOfRangeException(nameof(partitionSize));
            if (maxDegreeOfParallelism < 1)
                throw new ArgumentOutOfRangeException(nameof(maxDegreeOfParallelism));
            if (mutationRequest.MutationCells == null || !mutationRequest.MutationCells.Any())
                throw new ArgumentException(nameof(mutationRequest.MutationCells));

            // The bodies come back as an array, so the repeated Skip and First calls below reuse
            // them and do not partition again.
            var jsonRequestBodies = PagedWritebackRepository.MutationRequestBody.GetMutationsRequestBodies(mutationRequest, partitionSize);

            // submit is True only when there is exactly one body. In that case the first post both
            // creates and submits the mutation; otherwise it only opens the query.
            var urlForFirst = PagedFirstMutationUrl + IsSubmitToQueryString(!jsonRequestBodies.Skip(1).Any());
            var request = new RestRequest(string.Format(urlForFirst, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID), Method.POST);
            var firstMutationRequestBody = (jsonRequestBodies.First());
            request.AddJsonBody(firstMutationRequestBody);

            // Example: three bodies give four POSTs. The first goes with submit=False, the second
            // and third go in parallel with submit=False, and a final post with no cells goes with
            // submit=True. One body gives a single POST.
            if (!jsonRequestBodies.Skip(1).Any())
            {
                // send first request mofo
                var wholeResponse = (await (await WorkspaceClientFactory(workspaceID)).ExecuteTaskAsync<QueryResponse>(request, cancellationToken));
                if (!wholeResponse.IsOk(out var exception, HttpStatusCode.OK))
                {
                    throw exception;
                }

                return wholeResponse.Data.ID;
            }

            // send first request and process rest of batches
            var firstResponse = (await (await WorkspaceClientFactory(workspaceID)).ExecuteTaskAsync<QueryResponse>(request, cancellationToken));
            if (!firstResponse.IsOk(out var firstException, HttpStatusCode.OK))
            {
                throw firstException;
            }
            // Every later page and the submit post are addressed to this query id.
            var queryId = firstResponse.Data.ID;

            var url = PagedMutationUrl + IsSubmitToQueryString(false); //second half of request URL, parametrized to queryID passed in parallel
            var bag = new ConcurrentBag<IRestResponse>();
            // The semaphore caps in-flight page posts at maxDegreeOfParallelism. Release sits in
            // finally, so a failed page still frees its slot.
            var throttler = new SemaphoreSlim(maxDegreeOfParallelism);
            // Task.WhenAll waits for every page task and then rethrows a failure, so the submit
            // below is posted only after all middle pages have returned 200.
            await Task.WhenAll(jsonRequestBodies
                .Skip(1)
                .Select(async req =>
                {
                    try
                    {
                        await throttler.WaitAsync();
                        var parallelRequest = new RestRequest(string.Format(url, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, queryId), Method.POST);
                        parallelRequest.AddJsonBody(req);
                        var response = await (await WorkspaceClientFactory(workspaceID)).ExecuteTaskAsync<QueryResponse>(parallelRequest, cancellationToken);
                        if (!response.IsOk(out var pageException, HttpStatusCode.OK))
                        {
                            throw pageException;
                        }
                        // Middle-page responses are collected after their status is checked
                        // here.
                        bag.Add(response);
                    }
                    finally
                    {
                        throttler.Release();
                    }
                }));

            url = PagedMutationUrl + IsSubmitToQueryString(true);
            request = new RestRequest(string.Format(url, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, queryId), Method.POST);
            // The submit body carries the first body's dimensions and an empty changes array, so
            // it adds no cells of its own.
            var mutationSubmitBody = PagedWritebackRepository.MutationSubmitBody.GetMutationSubmitBody(jsonRequestBodies.First());
            request.AddJsonBody(mutationSubmitBody);

            var lastResponse = await (await WorkspaceClientFactory(workspaceID)).ExecuteTaskAsync<QueryResponse>(request, cancellationToken);
            if (!lastResponse.IsOk(out var lastException, HttpStatusCode.OK))
            {
                throw lastException;
            }

            return lastResponse.Data.ID;
        }



        //
        // Step 2: Read status
        //
        public async Task<QueryStatus> GetStatus(Guid workspaceID, Guid modelID, long moduleID, Guid mutationQueryID, CancellationToken cancellationToken = default)
        {
            // The status URL already holds a query string, so no submit flag is appended here. A
            // non-200 response throws; otherwise the deserialized status is returned as is.
            var request = new RestRequest(string.Format(MutationStatusUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, mutationQueryID), Method.GET);
            var statusResponse = await (await WorkspaceClientFactory(workspaceID)).ExecuteTaskAsync<Models.QueryStatus>(request, cancellationToken);
            if (!statusResponse.IsOk(out var exception, HttpStatusCode.OK))
            {
                throw exception;
            }
            return statusResponse.Data;
        }



        //
        // Step 3: Read results
        //
        public IObservable<CellError> Read(Guid workspaceID, Guid modelID, long moduleID, Guid mutationQueryID, CancellationToken cancellationToken) =>
            Read(workspaceID, modelID, moduleID, mutationQueryID, default, default, cancellationToken);

        /// <summary>
        /// Pages through the per-cell results at the mutation status path. skip defaults to 0, and
        /// a null take leaves the count to PaginatedGet.
        /// </summary>
        public IObservable<CellError> Read(Guid workspaceID, Guid modelID, long moduleID, Guid mutationQueryID, uint skip = 0, uint? take = default, CancellationToken cancellationToken = default) =>
            WorkspaceClientFactory(workspaceID)
                .PaginatedGet<Models.CellError>(string.Format(MutationResultUrl,
                          workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, mutationQueryID),
                        skip, take, cancellationToken);


        #region private non-api models

        private static object _lockObj = new object();

        /// <summary>
        /// Deserialized from every post in Query. Only ID is read, and the last response's ID is
        /// what Query returns.
        /// </summary>
        internal class QueryResponse
        {
            [JsonProperty("queryId")]
            public Guid ID { get; set; }

            [JsonProperty("status.code")]
            public virtual QueryCode QueryCode { get; set; }
        }

        /// <summary>
        /// Shape of one page as sent: the property names are lower case, and dimensions is a copy
        /// of the request's Dimensions. Each change is [memberIds, [oldValue, newValue]], so a cell
        /// with members 10 and 20 changing from 1 to 2 becomes [[10,20],[1,2]].
        /// </summary>
        internal class MutationRequestBody
        {
            [ExcludeFromCodeCoverage]
            [Obsolete("Remove if it's not used soon'")]
            internal static MutationRequestBody GetMutationRequestBody(PagedMutationRequest request)
            {
                var dimensions = request.Dimensions.Select(x => x).ToArray();
                var changes = request.MutationCells.Select((Func<PagedMutationCell, object[][]>)(mutation => new object[][]
                {
                    mutation.DimensionMembers.Select(member => member as object).ToArray(),
                    new object[]{ mutation.OldValue, mutation.NewValue}
                })).ToArray();

                return new MutationRequestBody
                {
                    dimensions = dimensions,
                    changes = changes
                };
            }

            /// <summary>
            /// Each partition yields one body. Every body references the same dimensions array.
            /// </summary>
            internal static IEnumerable<MutationRequestBody> GetMutationsRequestBodies(PagedMutationRequest request, int partitionSize)
            {
                var dimensions = request.Dimensions.Select(x => x).ToArray();
                var changesCollection = request.MutationCells.Partition(partitionSize);
                return changesCollection.Select((Func<IEnumerable<PagedMutationCell>, MutationRequestBody>)(partition => new MutationRequestBody
                {
                    dimensions = dimensions,
                    changes = partition.Select(mutation => new object[][]
                    {
                        mutation.DimensionMembers.Select(member => member as object).ToArray(),
                        new object[]{ mutation.OldValue, mutation.NewValue}
                    }).ToArray()
                })).ToArray();
            }

            public long[] dimensions { get; set; }
            public object[][][] changes { get; set; }
        }

        /// <summary>
        /// changes starts as an empty array, so the submit post carries no cells.
        /// </summary>
        internal class MutationSubmitBody
        {
            internal static MutationSubmitBody GetMutationSubmitBody(MutationRequestBody request)
            {
                var returnedObject = new MutationSubmitBody
                {
                    dimensions = request.dimensions
                };
                return returnedObject;
            }

            public long[] dimensions { get; set; }
            public object[] changes { get; set; } = new object[0];
        }

        #endregion
    }
}
