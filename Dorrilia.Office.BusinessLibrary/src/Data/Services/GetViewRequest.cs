namespace Dorrilia.Office.BusinessLibrary.Data.Services
{
    using Dorrilia.Office.Api.Common;

    /// <summary>
    /// This is the get request to return a view based on identifiers in a connection about a model
    /// <para>The purpose is to decouple the api polices from the connection</para>
    /// </summary>
    [System.Obsolete("move over to using View request in Api.Common")]
    public class GetViewRequest : IViewRequest
    {
        /// <summary>
        /// The customer identifier from the contract with Dorrilia
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the workspace
        /// </summary>
        public string WorkspaceId { get; set; }

        /// <summary>
        /// Gets or sets the model id (Must be GUID)
        /// <para>This can be an internal id - in which case the credentials will already be known - or an external id</para> 
        /// </summary>
        public string ModelId { get; set; }

        /// <summary>
        /// Gets or sets the optional module ID.
        /// </summary>
        /// <value>The module ID.</value>
        public string ModuleId { get; set; }

        /// <summary>
        /// Gets or sets the id of the view being targetted
        /// </summary>
        public string ViewId { get; set; }
    }
}
