/*
 * Reads the dimension members allowed by a line item's dimension data type, using a
 * workspace-scoped REST client made by the injected factory. Read streams pages through
 * PaginatedGet with a caller-chosen skip and take. GetDimensionMembersByLineItemIdAsync fetches a
 * first page itself, then either returns that page's items or hands the whole read to ReadParallel
 * when more pages remain. Both methods build the same resource path.
 */
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using RestSharp;
using System;
using System.Net;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    public class LineItemDimensionMemberRepository :
        ILineItemDimensionMemberRepository, IPaginatedReader<Guid, Guid, long, long, bool?, DimensionMember>
    {
        private readonly ClientFactory _workspaceClientFactory;

        public LineItemDimensionMemberRepository(ClientFactory workspaceClientFactory)
        {
            // A null factory fails at construction rather than on the first read.
            _workspaceClientFactory = workspaceClientFactory ?? throw new ArgumentNullException(nameof(workspaceClientFactory));
        }

        /// <summary>
        /// The workspace id is written as 32 hex digits without hyphens, and the model id the same
        /// way but upper-cased. showAll is appended only when it has a value, as ?showAll=True or
        /// ?showAll=False.
        /// </summary>
        public IObservable<DimensionMember> Read(Guid workspaceId, Guid modelId, long moduleId, long lineItemId, bool? showAll, uint skip = 0, uint? take = default, CancellationToken cancellationToken = default) =>
            _workspaceClientFactory(workspaceId, cancellationToken)
                .PaginatedGet<Models.DimensionMember>(
                    $"workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/lineitems/{lineItemId}/datatype/dimension{(showAll.HasValue ? $"?showAll={showAll.Value}" : string.Empty)}",
                    skip, take, cancellationToken);

        public async Task<IObservable<DimensionMember>> GetDimensionMembersByLineItemIdAsync(Guid workspaceId, Guid modelId, long moduleId, long lineItemId, bool? showAll = default, uint pageSize = 25000, CancellationToken cancellationToken = default)
        {
            var request = new RestRequest($"workspaces/{workspaceId:N}/models/{modelId.ToString("N").ToUpperInvariant()}/modules/{moduleId}/lineitems/{lineItemId}/datatype/dimension{(showAll.HasValue ? $"?showAll={showAll.Value}" : string.Empty)}", Method.GET);
            request.AddQueryParameter("offset", 0.ToString());
            request.AddQueryParameter("limit", pageSize.ToString());
            // Any status other than 200 throws the exception built by IsOk.
            var response = await (await _workspaceClientFactory(workspaceId, cancellationToken)).ExecuteTaskAsync<InternalExtensions.Response<DimensionMember>>(request, cancellationToken);
            if (!response.IsOk(out var exception, HttpStatusCode.OK))
            {
                throw exception;
            }

            // When HasMore is set, the first page's items are not returned here; the whole result
            // comes from ReadParallel, given ItemsCount and pageSize.
            return response.Data.HasMore
                            ? this.ReadParallel(workspaceId, modelId, moduleId, lineItemId, showAll, (uint)response.Data.ItemsCount, pageSize, cancellationToken)
                            : response.Data.Items.ToObservable();
        }
    }
}
