using Dorrilia.Office.Api.Common;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.BusinessLibrary.Data.Services;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Office.BusinessLibrary.Readers
{
    public static partial class ViewReader
    {
        #region - Constants -

        /// <summary>
        /// Use suitable error message constant
        /// </summary>
        internal const string ErrorApiServiceDecoratorRequired = "The ApiServiceDecorator instance is required.";

        /// <summary>
        /// Use suitable error message constant
        /// </summary>
        internal const string ErrorViewSpecificPagesRequestRequired = "The view specific pages request instance is required.";

        /// <summary>
        /// Use suitable error message constant
        /// </summary>
        internal const string ErrorViewRequired = "The view object is required.";

        /// <summary>
        /// Use suitable error message constant
        /// </summary>
        internal const string ErrorModelIdRequired = "The model ID is required.";
        #endregion

        #region - GetResult -

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="view">The view.</param>
        /// <returns>Return the <see cref="Api.Common.Result"/></returns>
        /// <exception cref="System.ArgumentNullException">view</exception>
        private static Api.Common.Result GetResult_QUATAVIO(IService service, View view)
        {
            // The service argument is not used when building the result.
            if (view == null)
            {
                _log.Error("View is null");
                throw new ArgumentNullException("view", ViewReader.ErrorViewRequired);
            }

            _log.Info("GetViewDimensions: Getting add-in options", false);
            var result = new Api.Common.Result { view = view };

            // Object creation cannot yield null, so this branch never runs.
            if (result == null)
            {
                throw new InvalidOperationException("Unable to create the ViewDefinition instance, the returned object is null");
            }

            return result;
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="view">The view.</param>
        /// <returns>Return <see cref="Api.Common.Result"/></returns>
        public static Api.Common.Result GetResult(IService service, View view)
        {
            return GetResult_QUATAVIO(service, view);
        }
        #endregion

        /// <summary>
        /// Get the view from database
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="connection">Object to get data from</param>
        /// <returns>View</returns>
        public static View GetView(IService service, DocumentConnection connection)
        {
            // connection must not be null; its fields are read before any check.
            return GetView(service, connection.ModelId, connection.ModuleId, connection.CustomerId, connection.WorkspaceId, connection.ViewId);
        }

        /// <summary>
        /// Get the view from database
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="modelId">Model Id</param>
        /// <param name="moduleId">Module Id</param>
        /// <param name="customerId">Customer Id</param>
        /// <param name="viewId">View Id</param>
        /// <returns>View</returns>
        public static View GetView(IService service, string modelId, string moduleId, string customerId, string workspaceId, string viewId)
        {
            // Only the service is validated; null ids are passed through to the request unchanged.
            if (service == null)
            {
                throw new ArgumentNullException("service", ViewReader.ErrorApiServiceDecoratorRequired);
            }

            return service.GetView(new GetViewRequest { ModelId = modelId, ModuleId = moduleId, CustomerId = customerId, WorkspaceId = workspaceId, ViewId = viewId });
        }

        private static List<string> ParseAxisSpecificationsForEntityLongId(Newtonsoft.Json.Linq.JToken AxisSpecJSON)
        {
            // The axis token must contain an "axisDefinition" key.
            return ParseAxisDefinitionSpecificationsForEntityLongId(AxisSpecJSON["axisDefinition"]);
        }

        public static string GetListName(Dictionary<string, string> listDictionary, string listId)
        {
            // Ids wrapped in underscores, such as "_123_", are unwrapped first; Replace removes
            // every underscore, including any inside the id.
            if (listId.StartsWith("_") && listId.EndsWith("_"))
            {
                listId = listId.Replace("_", string.Empty);
            }

            // Caller-supplied names take priority over the built-in system list names below.
            if (listDictionary.ContainsKey(listId))
            {
                return listDictionary[listId];
            }
            
            //System supplied lists
            if(listId == "20000000020") // Version list
            {
                return "Version";
            }
            else if(listId == "20000000003" || listId == "20000000004") // Time list
            {
                return "Time"; 
            }
            else if(listId == "20000000012") // Line Items list
            {
                return "Line Items";
            }
            else if(listId == "20000000000" || listId == "20000000001" || listId == "20000000002")
            {
                return string.Empty; // We don't need to show all, numbers, text and boolean
            }
            else if (listId.StartsWith("114")) // Users list
            {
                return string.Empty;
            }

            // Unknown ids still return an empty name; they are only logged.
            _log.Info($"ViewReader.GetListName: Not implemented condition for List ID: {listId}", false);

            return string.Empty;
        }

        /// <summary>
        /// Logger for this class
        /// </summary>
        private static ILoggingProxy _log = new LoggingFactory<Dorrilia.Plugins.Logging.LoggingProxy.LoggingProxy>().Create();
    }
}
