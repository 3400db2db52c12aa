/*
 * Runs cell queries against a module in three steps. Query posts row, column and optional page
 * selections and returns the server's query ID, GetStatus polls that query, and Read streams its
 * result cells. Each call first awaits the workspace's REST client from WorkspaceClientFactory, so
 * different workspaces can use different clients. Workspace and model IDs go into URLs as 32 hex
 * digits without hyphens, with the model ID upper-cased; module and query IDs use their default
 * formats.
 */
namespace Dorrilia.Plugins.Data.Quatavio.Repositories {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Net;
	using System.Threading;
	using System.Threading.Tasks;

	using Dorrilia.Plugins.Data.Models;
	using Dorrilia.Plugins.Data.Repositories;

	using JetBrains.Annotations;

	using Newtonsoft.Json;

	using RestSharp;

	public class CellDataRepository : ICellDataRepository, IPaginatedReader<Guid, Guid, long, Guid, CellData> {
		internal const string QueryRelativeUrl = "workspaces/{0}/models/{1}/modules/{2}/query";
		internal const string QueryStatusRelativeUrl = "workspaces/{0}/models/{1}/modules/{2}/query/{3}/status";
		internal const string CellDataRelativeUrl = "workspaces/{0}/models/{1}/modules/{2}/query/{3}/result/paged";

		private readonly ClientFactory WorkspaceClientFactory;

		public CellDataRepository([NotNull] ClientFactory workspaceClientFactory) {
			if (workspaceClientFactory == null) throw new ArgumentNullException(nameof(workspaceClientFactory));
			WorkspaceClientFactory = workspaceClientFactory;
		}

		public async Task<Guid> Query(Guid workspaceID,
		                              Guid modelID,
		                              long moduleID,
		                              QueryRequest requestBody,
		                              CancellationToken cancellationToken = default) {
			if (requestBody == null) throw new ArgumentNullException(nameof(requestBody));

			// Rows and columns are required because GetQueryBody enumerates both without a null
			// check; pages are optional.
			if (requestBody.Columns == null) throw new ArgumentException(nameof(requestBody.Columns));

			if (requestBody.Rows == null) throw new ArgumentException(nameof(requestBody.Rows));

			var request = new RestRequest(string.Format(QueryRelativeUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID), Method.POST);
			QueryRequestBody body = QueryRequestBody.GetQueryBody(requestBody);
			request.AddJsonBody(body);
			// ContinueWith reads Result, so a faulted client factory surfaces as an
			// AggregateException when awaited; Unwrap flattens the nested task into the response
			// task.
			IRestResponse<QueryResponse> response = await WorkspaceClientFactory(workspaceID).ContinueWith(anticedant => anticedant.Result.ExecuteTaskAsync<QueryResponse>(request, cancellationToken)).Unwrap();
			Exception exception;
			if (!response.IsOk(out exception, HttpStatusCode.OK)) throw exception;
			return response.Data.ID;
		}

		public async Task<QueryStatus> GetStatus(Guid workspaceID,
		                                         Guid modelID,
		                                         long moduleID,
		                                         Guid queryID,
		                                         CancellationToken cancellationToken = default) {
			var request = new RestRequest(string.Format(QueryStatusRelativeUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, queryID), Method.GET);
			IRestResponse<Quatavio.Models.QueryStatus> response = await WorkspaceClientFactory(workspaceID).ContinueWith(anticedant => anticedant.Result.ExecuteTaskAsync<Quatavio.Models.QueryStatus>(request, cancellationToken)).Unwrap();
			Exception exception;
			if (!response.IsOk(out exception, HttpStatusCode.OK)) throw exception;
			return response.Data;
		}

		[ExcludeFromCodeCoverage]
		public IObservable<CellData> Read(Guid workspaceID,
		                                  Guid modelID,
		                                  long moduleID,
		                                  Guid queryID,
		                                  CancellationToken cancellationToken) {
			// Starts at the first cell and passes a null take.
			return Read(
				workspaceID,
				modelID,
				moduleID,
				queryID,
				0,
				(uint?) null,
				cancellationToken);
		}

		public IObservable<CellData> Read(Guid workspaceID,
		                                  Guid modelID,
		                                  long moduleID,
		                                  Guid queryID,
		                                  uint skip = 0,
		                                  uint? take = null,
		                                  CancellationToken cancellationToken = default) {
			// Returns without awaiting the client; PaginatedGet is an extension on the client task
			// and receives skip, take and cancellation unchanged.
			return WorkspaceClientFactory(workspaceID)
				.PaginatedGet<Quatavio.Models.CellData>(
					string.Format(CellDataRelativeUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID, queryID),
					skip,
					take,
					cancellationToken: cancellationToken);
		}

		#region Nested type: QueryResponse

		/// <summary>
		/// Only the query ID is read from the Query response.
		/// </summary>
		internal class QueryResponse {
			[JsonProperty("queryId")]
			public Guid ID { get; set; }
		}

		#endregion

		#region Nested type: QueryRequestBody

		// The query API has an absurd request format, so we've simplified it a bit before this point.
		// Take a close look at what GetQueryBody spits out before worrying about these. An array for
		// the dimensions always points to the same length of array of members, where the two arrays
		// line up index to index.
		internal class QueryRequestBody {
			/// <summary>
			/// For example, pages {A: p1}, rows {R: [r1, r2]} and columns {C: [c1]} give three axes
			/// in this order: [A] with [[p1]], [R] with [[r1, r2]], and [C] with [[c1]].
			/// </summary>
			internal static QueryRequestBody GetQueryBody(QueryRequest request) {
				var axes = new System.Collections.Generic.List<Axis>();

				// Add the pages if they exist
				if (request.Pages != null && request.Pages.Count() > 0) {
					axes.Add(
						new Axis {
							dimensions = request.Pages?.Select(x => x.Key.ToString()).ToArray(),
							members = request.Pages?.Select(x => new[] { x.Value.ToString() }).ToArray()
						});
				}

				// Add the default rows axis
				axes.Add(
					new Axis {
						dimensions = request.Rows.Select(x => x.Key.ToString()).ToArray(),
						members = request.Rows.Select(
							x => x.Select(
								id => id.ToString()
							).ToArray()
						).ToArray()
					});

				// Add the default columns axis
				axes.Add(
					new Axis {
						dimensions = request.Columns.Select(x => x.Key.ToString()).ToArray(),
						members = request.Columns.Select(
							x => x.Select(
								id => id.ToString()
							).ToArray()
						).ToArray()
					});

				// The axes stay in the order pages, rows, columns.
				return new QueryRequestBody { axes = axes.ToArray() };
			}

			#region Nested type: Axis

			public class Axis {
				public string[] dimensions { get; set; }
				public string[][] members { get; set; }
			}

			#endregion

			public Axis[] axes { get; set; }
		}
		#endregion
	}
}
