/*
 * A module within a model. It reuses the model's service and follows Model.Workspace to supply the
 * workspace and model ids when listing views.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Dorrilia.Office.Api.Common
{
	[DebuggerDisplay("Id = {Id}, Name = {Name}")]
	public class Module
	{
		public Model Model { get; protected set; }
		public long Id { get; protected set; }
		public string Name { get; protected set; }
		public IService Service { get; private set; }

		public Module(Model model, long id, string name)
		{
			Service = model.Service;
			Model = model;
			Id = id;
			Name = name;
		}

		/// <summary>
		/// long.Parse throws on text that is not a whole number, such as "12a".
		/// </summary>
		public Module(Model model, string id, string name) : this(model, long.Parse(id), name)
		{
		}

		public virtual List<View> GetViews()
		{
			return Service.GetViews(Model.Workspace.Id, Model.Id, this);
		}
	}
}
