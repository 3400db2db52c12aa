/*
 * Represents a customer and gathers its models across workspaces. GetAllCustomerModels asks the
 * service once for the customer's model records and once for all workspaces. It then handles each
 * distinct workspace id once. Model names that appear on more than one record get the workspace
 * name appended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Dorrilia.Office.Api.Common
{
	[DebuggerDisplay("Id = {Id}, Name = {Name}")]
	public class Customer
	{
		public Guid Id { get; protected set; }
		public string Name { get; protected set; }
		public IService Service { get; private set; }

		public Customer(IService service, Guid id, string name)
		{
			Service = service;
			Id = id;
			Name = name;
		}

		public Customer(IService service, string id, string name) : this(service, Guid.Parse(id), name)
		{
		}

		public List<Model> GetAllCustomerModels()
		{
			var workspaceIds = new List<Guid>();
			var customerModels = new List<Model>();

			var modelCustomers = Service.GetCustomerModels(Id);
			if (modelCustomers.Count <= 0)
				return customerModels;
			// Names are counted across all records, so two "Budget" records make "Budget" a
			// duplicate.
			var duplicates = GetDuplicates(modelCustomers).ToList();
			var workspaces = Service.GetWorkspaces();
			foreach (var modelCustomer in modelCustomers)
			{
				AddCustomerModel(modelCustomer.WorkspaceId, workspaceIds, workspaces, customerModels, duplicates);
			}

			return customerModels;
		}

		private IEnumerable<string> GetDuplicates(IEnumerable<ModelCustomer> modelCustomers)
		{
			return modelCustomers
				.GroupBy(m => m.Name)
				.Select(group => new {Name = group.Key, Count = group.Count()})
				.Where(group => group.Count > 1)
				.Select(group => group.Name)
				.ToList();
		}

		private void AddCustomerModel(Guid workspaceId, ICollection<Guid> workspaceIds,
			IEnumerable<Workspace> workspaces, ICollection<Model> customerModels, ICollection<string> duplicates)
		{
			// workspaceIds is shared across calls, so a workspace id repeated on several records
			// is processed only once.
			if (workspaceIds.Contains(workspaceId))
			{
				return;
			}

			workspaceIds.Add(workspaceId);

			// SingleOrDefault throws if two workspaces share an id; ids not in the list are
			// skipped.
			var workspace = workspaces.SingleOrDefault(w => w.Id == workspaceId);
			if (workspace == null)
				return;
			// Must be set before GetModels, which reads Customer.Id.
			workspace.Customer = this;
			var workspaceModels = workspace.GetModels();
			foreach (var model in workspaceModels)
			{
				// For example, a duplicate "Budget" whose workspace is "Sales" becomes "Budget
				// (Sales)".
				var customerModel = new Model(model.Workspace, model.Id, duplicates.Contains(model.Name)
					? $"{model.Name} ({model.Workspace.Name})"
					: model.Name);
				customerModels.Add(customerModel);
			}
		}
	}
}
