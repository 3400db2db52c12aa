using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Plugins.Data.Quatavio.Repositories
{
    /// <summary>
    /// Retrieve <see cref="Dorrilia.Plugins.Data.Models.Module"/> information from the Dorrilia data hub.
    /// </summary>
    public class ModuleRepository : IModuleRepository, IPaginatedReader<Guid, Guid, Dorrilia.Plugins.Data.Models.Module>
    {
        /// <summary>
        /// For the paged read this factory's result goes to the paging helper; the single-module
        /// read and refresh await it as a task.
        /// </summary>
        private readonly ClientFactory WorkspaceClientFactory;

        /// <summary>
        /// Initialises <see cref="Repositories.ModuleRepository"/>.
        /// </summary>
        /// <param name="workspaceClientFactory">A function that produces a <see cref="IRestClient"/> for the Dorrilia data hub workspace.</param>
        public ModuleRepository(ClientFactory workspaceClientFactory) =>
            WorkspaceClientFactory = workspaceClientFactory ?? throw new ArgumentNullException(nameof(workspaceClientFactory));

        internal const string ModulesRelativeUrl = "workspaces/{0}/models/{1}/modules";

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="Dorrilia.Plugins.Data.Models.Module"/> obtained by parsing a Dorrilia Data Hub Module response body incrementally.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public IObservable<Dorrilia.Plugins.Data.Models.Module> Read(Guid workspaceID, Guid modelID, CancellationToken cancellationToken) =>
            Read(workspaceID, modelID, skip: default, take: default, cancellationToken: cancellationToken);

        /// <summary>
        /// Builds an <see cref="IObservable{T}"/> that represents a sequence of
        /// <see cref="Dorrilia.Plugins.Data.Models.Module"/> obtained by parsing a Dorrilia Data Hub Module response body incrementally.
        /// </summary>
        public IObservable<Dorrilia.Plugins.Data.Models.Module> Read(Guid workspaceID, Guid modelID, uint skip = default, uint? take = default, CancellationToken cancellationToken = default)
        {
            var client = WorkspaceClientFactory(workspaceID);

            // The service model type is read and returned as the public Module type.
            return client.PaginatedGet<Quatavio.Models.Module>(string.Format(ModulesRelativeUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant()), skip, take, cancellationToken);
        }

        /// <summary>
        /// Addresses one module by its numeric ID; the refresh route adds "/refresh" to the same
        /// path.
        /// </summary>
        internal const string ModuleRelativeUrl = "workspaces/{0}/models/{1}/modules/{2}";
        internal const string SINGLEMODULE_REFRESH_RELATIVEURL = "workspaces/{0}/models/{1}/modules/{2}/refresh";

        /// <summary>
        /// Get the modified <see cref="Dorrilia.Plugins.Data.Models.Module"/> on Dorrilia Data Hub
        /// </summary>
        public async Task<Dorrilia.Plugins.Data.Models.Module> Read(Guid workspaceID, Guid modelID, long moduleID, CancellationToken cancellationToken = default)
        {
            // The request is built before the client exists, because the client is only ready once
            // the factory task finishes.
            var request = new RestRequest(string.Format(ModuleRelativeUrl, workspaceID.ToString("N"), modelID.ToString("N").ToUpperInvariant(), moduleID.ToString()), Method.GET);

            // If the factory task faults, reading Result throws inside the continuation and the
            // awaited task faults too.
            var response = await WorkspaceClientFactory(workspaceID)
                .ContinueWith(antecedent => antecedent.Result.ExecuteTaskAsync<Quatavio.Models.Module>(request, cancellationToken))
                .Unwrap();
            // Only 200 counts as success; any other status throws the exception built by IsOk.
            if (!response.IsOk(out Exception exception, HttpStatusCode.OK))
            {
                throw exception;
            }

            return response.Data;
        }

        /// <summary>
        /// Asks the service to refresh a module's metadata. Returns true when the reply code is
        /// QueryOk or ModuleTimedOut, and false for any other code.
        /// </summary>
        public async Task<Boolean> ForceMetadataRefresh(Guid workspaceID, Guid modelID, long moduleID, CancellationToken cancellationToken)
        {
            var client = await WorkspaceClientFactory(workspaceID);
            var request = new RestRequest(string.Format(SINGLEMODULE_REFRESH_RELATIVEURL, 
                workspaceID.ToString("N"), modelID.ToString("N")
                .ToUpperInvariant(), moduleID.ToString()), Method.POST);

            // The POST is sent with no body; the reply is read as a RefreshStatus.
            var response = await client.ExecuteTaskAsync<RefreshStatus>(request, cancellationToken);
            if (!response.IsOk(out Exception exception, HttpStatusCode.OK))
            {
                throw exception;
            }

            // A timed-out module still counts as success, so callers cannot tell it apart from a
            // finished refresh.
            return (response.Data.Code == QueryCode.QueryOk || response.Data.Code == QueryCode.ModuleTimedOut);
        }

        /// <summary>
        /// Only Code is used to decide the result; Formats is bound but never read here.
        /// </summary>
        class RefreshStatus
        {
            public QueryCode Code { get; set; }

            public List<Object> Formats { get; set; }
        }
    }
}
