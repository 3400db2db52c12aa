/*
 * Translates workspace and model ids into the matching ids on a target service by looking them up
 * by name. The two Prepare methods check their per-id replacement maps first. On a miss, they
 * resolve the name against workspace or model lists that are fetched from the service returned by
 * GetService and kept on the instance. GetService reuses the shared LoginState connection and logs
 * in to the target URL with the stored credentials only when no service exists yet. A lookup that
 * yields Guid.Empty is never cached, so each later call repeats the lookup and then throws.
 */
namespace Dorrilia.Office.AddIn.Utility
{
    using Dorrilia.Office.Api.Common;
    using Dorrilia.Office.BusinessLibrary.Security;
    using Dorrilia.Office.BusinessLibrary.Security.Authentication;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    public class MetaDataMapper
    {
        /// <summary>
        /// Used only when GetService has to log in because LoginState holds no service.
        /// </summary>
        private Credentials _serviceCredentials;

        /// <summary>
        /// Target service URL, used as the login address and in the text of not-found exceptions.
        /// </summary>
        private string _serviceUrlReplacement = string.Empty;

        /// <summary>
        /// Maps a source workspace id to the target id found by name; only non-empty results are
        /// added.
        /// </summary>
        private Dictionary<Guid, Guid> _workspaceReplacements = new Dictionary<Guid, Guid>();

        /// <summary>
        /// Maps a source model id to the target model id; like the workspace map, it holds only
        /// non-empty results.
        /// </summary>
        private Dictionary<Guid, Guid> _modelReplacements = new Dictionary<Guid, Guid>();

        /// <summary>
        /// An empty list means not loaded yet, so an empty result from the service is fetched again
        /// on the next lookup.
        /// </summary>
        private List<Workspace> _workspacesAvailable = new List<Workspace>();

        private List<Customer> _customersAvailable = new List<Customer>();

        /// <summary>
        /// Model lists keyed by the workspace id they were fetched for, each loaded at most once
        /// per instance.
        /// </summary>
        private Dictionary<Guid, IEnumerable<Model>> _modelsAvailable = new Dictionary<Guid, IEnumerable<Model>>();

        /// <summary>
        /// Each customer's model list, keyed by customer id and filled one customer at a time while
        /// searching.
        /// </summary>
        private Dictionary<Guid, List<ModelCustomer>> _modelsByCustomerAvailable = new Dictionary<Guid, List<ModelCustomer>>();

        /// <summary>
        /// Only stores the settings; no service call happens until a lookup needs one.
        /// </summary>
        public MetaDataMapper(string targetServiceUrl, Credentials serviceCredentials)
        {
            this._serviceUrlReplacement = targetServiceUrl;
            this._serviceCredentials = serviceCredentials;
        }

        #region Utility methods

        /// <summary>
        /// Returns the shared LoginState.Service when present; otherwise points LoginState at the
        /// target URL, logs in, and reads LoginState.Service again.
        /// </summary>
        public IService GetService()
        {
            IService service = LoginState.Service;
            if (service == null)
            {
                LoginState.SetAddress(new Uri(this._serviceUrlReplacement));
                string userName = this._serviceCredentials.GetUserName();
                var secureString = this._serviceCredentials.GetPassphrase();
                // Login runs without cancellation; its outcome is seen only through
                // LoginState.Service on the next line.
                AuthenticationManager.ProcessLogin(userName, secureString, System.Threading.CancellationToken.None);
                service = LoginState.Service;
            }

            return service;
        }

        /// <summary>
        /// Case-insensitive name match; returns Guid.Empty when no workspace has that name, but
        /// throws when the service reports no workspaces at all.
        /// </summary>
        private Guid GetWorkspaceIdByName(string workspaceName)
        {
            Guid workspaceId = Guid.Empty;

            if (this._workspacesAvailable.Count == 0)
            {
                this._workspacesAvailable = this.GetService().GetWorkspaces();
            }

            if (this._workspacesAvailable.Count > 0)
            {
                // For example, "sales" matches a workspace named "Sales", and the first such
                // workspace in service order wins.
                Workspace archetypeWorkspace = this._workspacesAvailable.FirstOrDefault(a => string.Compare(a.Name, workspaceName, StringComparison.OrdinalIgnoreCase) == 0);
                if (archetypeWorkspace != null)
                {
                    workspaceId = archetypeWorkspace.Id;
                }
            }
            else
            {
                throw new ArgumentNullException("No workspaces are available!");
            }

            return workspaceId;
        }

        /// <summary>
        /// Loads and caches the model list for workspaceId on first use, then delegates the name
        /// matching to FindModel; throws if that workspace has no models.
        /// </summary>
        private Guid GetModelIdByName(Guid workspaceId, string modelName, string sourceWorkspaceName, string targetWorkspaceName)
        {
            Guid modelId = Guid.Empty;
            if (!this._modelsAvailable.ContainsKey(workspaceId))
            {
                var models = this.GetService().GetWorkspace(workspaceId).GetModels();
                this._modelsAvailable.Add(workspaceId, models);
            }

            if (this._modelsAvailable.Count > 0 &&
                this._modelsAvailable.ContainsKey(workspaceId) &&
                this._modelsAvailable[workspaceId].ToList().Count > 0)
            {
                Model archetypeModel = this.FindModel(workspaceId, modelName, sourceWorkspaceName, targetWorkspaceName);
                if (archetypeModel != null)
                {
                    modelId = archetypeModel.Id;
                }
            }
            else
            {
                throw new ArgumentNullException("No workspaces are available!");
            }

            return modelId;
        }

        /// <summary>
        /// Tries three matches in turn, each case-insensitive: the exact name, then the candidate
        /// name with the source workspace name appended, then the given name with the target
        /// workspace suffix stripped.
        /// </summary>
        private Model FindModel(Guid workspaceId, string modelName, string sourceWorkspaceName, string targetWorkspaceName)
        {
            Model archetypeModel = this._modelsAvailable[workspaceId].FirstOrDefault(a => string.Compare(a.Name, modelName, StringComparison.OrdinalIgnoreCase) == 0);

            if (archetypeModel == null)
            {
                // Matches a name that carries the source workspace in brackets, e.g. model "Sales"
                // with source "Src" matches modelName "Sales (Src)".
                archetypeModel = this._modelsAvailable[workspaceId].FirstOrDefault(a => string.Compare(string.Format("{0} ({1})", a.Name, sourceWorkspaceName), modelName, StringComparison.OrdinalIgnoreCase) == 0);
            }

            if (archetypeModel == null)
            {
                var formattedTargetName = string.Format("({0})", targetWorkspaceName);
                if (modelName.EndsWith(formattedTargetName))
                {
                    var index = modelName.IndexOf(formattedTargetName, StringComparison.Ordinal);
                    // For example, modelName "Sales (Tgt)" with target "Tgt" removes "(Tgt)" and
                    // trims the result to "Sales", which is then matched exactly.
                    var originalModelName = modelName.Remove(index, formattedTargetName.Length).TrimEnd();
                    archetypeModel = this._modelsAvailable[workspaceId].FirstOrDefault(a => string.Compare(a.Name, originalModelName, StringComparison.OrdinalIgnoreCase) == 0);
                }
            }

            return archetypeModel;
        }

        /// <summary>
        /// Returns the target workspace id for a source workspace, resolving it by name only once
        /// per source id; throws ArgumentOutOfRangeException when no match exists.
        /// </summary>
        public Guid PrepareWorkspaceReplacementStrings(Guid workspaceId, string workspaceName)
        {
            Guid replaceWorkspaceId = Guid.Empty;
            if (this._workspaceReplacements.ContainsKey(workspaceId))
            {
                replaceWorkspaceId = this._workspaceReplacements[workspaceId];
            }
            else
            {
                replaceWorkspaceId = this.GetWorkspaceIdByName(workspaceName);
                if (Guid.Empty != replaceWorkspaceId)
                {
                    this._workspaceReplacements.Add(workspaceId, replaceWorkspaceId);
                }
                else if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }

            if (Guid.Empty == replaceWorkspaceId)
            {
                throw new ArgumentOutOfRangeException("The workspace: " + workspaceName + " was not found at: " + this._serviceUrlReplacement);
            }

            return replaceWorkspaceId;
        }

        /// <summary>
        /// Same pattern as the workspace version, keyed by source model id; the name is resolved
        /// within the given workspace id's model list.
        /// </summary>
        public Guid PrepareModelReplacementString(Guid workspaceId, Guid modeld, string modelName, string sourceWorkspaceName, string targetWorkspaceName)
        {
            Guid replaceModelId = Guid.Empty;
            if (this._modelReplacements.ContainsKey(modeld))
            {
                replaceModelId = this._modelReplacements[modeld];
            }
            else
            {
                replaceModelId = this.GetModelIdByName(workspaceId, modelName, sourceWorkspaceName, targetWorkspaceName);
                if (Guid.Empty != replaceModelId)
                {
                    this._modelReplacements.Add(modeld, replaceModelId);
                }
                else if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }

            if (Guid.Empty == replaceModelId)
            {
                throw new ArgumentOutOfRangeException("The model: " + modelName + " was not found at: " + this._serviceUrlReplacement);
            }

            return replaceModelId;
        }

        [Obsolete("check if this is used")]
        public Customer GetCustomerByModelId(Guid modelId)
        {
            // The service is obtained, and a login may run, even when the customer list is already
            // cached.
            var service = this.GetService();
            if (this._customersAvailable.Count == 0)
            {
                this._customersAvailable = service.GetCustomers();
            }

            foreach (var customer in this._customersAvailable)
            {
                if (!this._modelsByCustomerAvailable.ContainsKey(customer.Id))
                {
                    this._modelsByCustomerAvailable.Add(customer.Id, service.GetCustomerModels(customer.Id));
                }

                foreach (var model in this._modelsByCustomerAvailable[customer.Id])
                {
                    if (model.ModelId == modelId)
                    {
                        return customer;
                    }
                }
            }

            throw new ArgumentException("The customer for model: " + modelId + " was not found at: " + this._serviceUrlReplacement);
        }

        #endregion
    }
}
