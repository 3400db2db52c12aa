/*
 * Carries the five string ids that locate a view, from the customer down to the view itself.
 * IService.GetView and IService.IsViewAccessible take this as their argument.
 */
using System.Security.Cryptography.X509Certificates;

namespace Dorrilia.Office.Api.Common
{
    public class ViewRequest : IViewRequest
    {
        /// <summary>
        /// The ids are stored exactly as given, with no parsing or checks, so any malformed value
        /// is passed on unchanged.
        /// </summary>
        public ViewRequest(string customerId, string workspaceId, string modelId, string moduleId, string viewId)
        {
            CustomerId = customerId;
            WorkspaceId = workspaceId;
            ModelId = modelId;
            ModuleId = moduleId;
            ViewId = viewId;
        }
        public string CustomerId { get; set; }
        public string WorkspaceId { get; set; }
        public string ModelId { get; set; }
        public string ModuleId { get; set; }
        public string ViewId { get; set; }
    }

    public interface IViewRequest
    {
        string CustomerId { get; set; }
        string WorkspaceId { get; set; }
        string ModelId { get; set; }
        string ModuleId { get; set; }
        string ViewId { get; set; }
    }


}
