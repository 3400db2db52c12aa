/*
 * A view within a module and model. The string constructor converts the id with long.Parse, which
 * throws on any text that is not a whole number.
 */
using System.Diagnostics;

namespace Dorrilia.Office.Api.Common
{
	[DebuggerDisplay("Id = {Id}, Name = {Name}, Model = {Model.Name}, Module = {Module.Name}")]
	public class View
	{
		public long Id { get; set; }
		public string Name { get; set; }
		public Module Module { get; protected set; }
		public Model Model { get; protected set; }

		public View(Model model, Module module, long id, string name)
		{
			Model = model;
			Module = module;
			Id = id;
			Name = name;
		}

		public View(Model model, Module module, string id, string name) : this(model, module, long.Parse(id), name)
		{
		}
	}
}
