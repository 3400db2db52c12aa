/*
 * A model tied to a workspace. It takes its service from that workspace, so module lookups go
 * through the same service instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dorrilia.Office.Api.Common
{
	[DebuggerDisplay("Id = {Id}, Name = {Name}")]
	public class Model
	{
		public Guid Id { get; private set; }
		public string Name { get; set; }
		public IService Service { get; private set; }
		public Workspace Workspace { get; private set; }

		public Model(Workspace workspace, string id, string name)
			: this(workspace, Guid.Parse(id), name)
		{
		}

		public Model(Workspace workspace, Guid id, string name)
		{
			// workspace must not be null, because its Service is read here.
			Service = workspace.Service;
			Workspace = workspace;
			Id = id;
			Name = name;
		}

		/// <summary>
		/// Supplies the owning workspace's id together with this model.
		/// </summary>
		public virtual List<Module> GetModules()
		{
			return Service.GetModules(Workspace.Id, this);
		}
	}
}
