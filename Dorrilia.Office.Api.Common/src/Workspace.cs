/*
 * A workspace with its service and owning customer. Its model list is fetched by the customer's
 * id, so Customer must be set before GetModels, or a NullReferenceException follows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Dorrilia.Office.Api.Common
{
	[DebuggerDisplay("Id = {Id}, Name = {Name}, Customer = {Customer.Name}")]
	public class Workspace
	{
		public Guid Id { get; private set; }
		public string Name { get; set; }
		public Customer Customer { get; set; }
		public IService Service { get; private set; }

		public Workspace(IService service, Guid id, string name)
		{
			Service = service;
			Id = id;
			Name = name;
		}

		public Workspace(IService service, string id, string name) : this(service, Guid.Parse(id), name)
		{
		}

		public virtual IEnumerable<Model> GetModels()
		{
			// Each returned record makes a further service call inside GetModel to load its
			// workspace.
			return Service.GetCustomerModels(Customer.Id)
				.Select(m => m.GetModel()).ToList();
		}

		[Obsolete("check if this is used anywhere. Strikes me wrong to return by model name OR id")]
		public Model GetModel(string id)
		{
			// Loads the full model list once, then searches it twice.
			var list = GetModels();
			foreach (var item in list)
			{
				// The first pass treats id as a Guid; TryParse simply fails for null or non-Guid
				// text.
				if (Guid.TryParse(id, out var guid) && guid.Equals(item.Id))
				{
					return item;
				}
			}

			// Runs only when no Guid match was found. The match ignores case, so "BUDGET" matches
			// "Budget". A null id throws here, and no match at all returns null.
			foreach (var item in list)
			{
				if (id.ToLower().Equals(item.Name.ToLower()))
				{
					return item;
				}
			}

			return null;
		}
	}
}
