/*
 * Links a model id and name to a workspace and a customer. GetModel turns this record into a Model
 * by fetching the workspace from the service.
 */
using System;
using System.Diagnostics;

namespace Dorrilia.Office.Api.Common
{
	[DebuggerDisplay(" Id={ModelId}, ws={WorkspaceId}, Name={Name}")]
	public class ModelCustomer
	{
		public Guid WorkspaceId { get; set; }
		public Guid ModelId { get; set; }
		public string Name { get; set; }

		public Guid CustomerId { get; set; }

		public IService Service { get; protected set; }

		public ModelCustomer(IService service, Guid workspaceId, Guid modelId, string name, Guid customerId)
		{
			Service = service;
			WorkspaceId = workspaceId;
			ModelId = modelId;
			Name = name;
			CustomerId = customerId;
		}

		/// <summary>
		/// Guid.Parse throws FormatException on text that is not in Guid format, and
		/// ArgumentNullException on null.
		/// </summary>
		public ModelCustomer(IService service, string workspaceId, string modelId, string name, string customerId)
			: this(service, Guid.Parse(workspaceId), Guid.Parse(modelId), name, Guid.Parse(customerId))
		{
		}

		public Model GetModel()
		{
			// Each call queries the service again for the workspace; this record's Name becomes
			// the model's name.
			return new Model(Service.GetWorkspace(WorkspaceId), ModelId, Name);
		}
	}
}
