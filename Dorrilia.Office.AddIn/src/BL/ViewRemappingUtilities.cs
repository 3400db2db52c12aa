/*
 * Checks, for each PowerPoint connection held by PowerPointConnectionHelper's shared instance,
 * whether its view can still be reached through the given service, and stores the answer on the
 * connection's IsAccessible flag. The connections are checked in parallel, and an optional
 * progress dialog moves forward as each check finishes. The returned response carries only a
 * completion message, so callers read the results from the connections afterwards.
 */
using Dorrilia.Authentication.Interfaces;
using Dorrilia.Office.AddIn;
using Dorrilia.Office.Api.Common;
using Dorrilia.Office.BusinessLibrary.Data.Services;
using Dorrilia.Office.BusinessLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Office.Resources;
using Dorrilia.Office.Utilities;
using System;
using System.Threading;
using System.Threading.Tasks;
using Dorrilia.Office.BusinessLibrary.Data.Models;

namespace Dorrilia.Office.Addin.BL
{
    public class ViewRemappingUtilities
    {
        public static ResponseObject<string> CheckConnections(IService service, IDataSourceSettingsViewModel selectedServerSettings, AddIn.Views.ProgressDialog progressDialog = null)
        {
            var responseObject = new ResponseObject<string>();
            if (PowerPointConnectionHelper.Instance.Connections == null)
            {
                responseObject.SetSuccess(LocalisedResource.ProgressComplete);
                return responseObject;
            }

            var increment = 0;
            if (PowerPointConnectionHelper.Instance.Connections != null)
            {
                // Each finished connection moves the bar by an equal whole-number share. With 3
                // connections the step is 100 / 3 = 33, so the bar ends at 99. Math.Max stops an
                // empty list from dividing by zero.
                increment = 100 / Math.Max(PowerPointConnectionHelper.Instance.Connections.Count, 1);
            }

            var i = 0;
            Parallel.ForEach(PowerPointConnectionHelper.Instance.Connections, connection =>
            {
                var getViewRequest = new GetViewSpecificPagesRequest
                {
                    CustomerId  = connection.CustomerId,
                    ModelId     = connection.ModelId,
                    ModuleId    = connection.ModuleId,
                    ViewId      = connection.ViewId,
                    WorkspaceId = connection.WorkspaceId
                };
                // Each iteration writes only to the connection it was handed.
                connection.IsAccessible = service.IsViewAccessible(getViewRequest);

                // All worker threads share the counter, so it is incremented atomically. The
                // progress update is then called from those worker threads.
                Interlocked.Increment(ref i);
                progressDialog?.UpdateProgress(i * increment, "Checking views ", NotificationTypes.Success);
            });

            responseObject.SetSuccess(LocalisedResource.ProgressComplete);
            return responseObject;
        }
    }
}
