using System.Collections.Generic;
using System.Linq;
using Dorrilia.Office.AddIn.Interfaces;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Office.AddIn.ViewModels
{
    /// <summary>
    /// A module in the connection wizard with its views (keyed by view id). A module whose dimension
    /// members exceed the limit can't be chosen.
    /// </summary>
    public class ModuleUI : IConnectionObject
    {
        public ModuleUI(Module module, int dimensionMemberLimit)
        {
            Module = module;
            IsAvailable = module.MemberCount <= dimensionMemberLimit;
            ViewsUI = (module.Views ?? new ModuleView[0]).ToDictionary(v => v.ID, v => (IConnectionObject)new ViewUI(this, v));
        }

        public Module Module { get; }

        public bool IsAvailable { get; }

        public bool IsSelected { get; set; }

        public bool IsChildSelected => ViewsUI.Values.Any(v => v.IsSelected);

        public IDictionary<long, IConnectionObject> ViewsUI { get; }

        public override string ToString() => Module.Name;

        /// <summary>One view of the module.</summary>
        public class ViewUI : IConnectionObject
        {
            public ViewUI(ModuleUI module, ModuleView view)
            {
                Parent = module;
                View = view;
            }

            public ModuleUI Parent { get; }

            public ModuleView View { get; }

            public Module Module => Parent.Module;

            public bool IsAvailable => Parent.IsAvailable;

            public bool IsSelected { get; set; }

            public bool IsChildSelected => false;

            public override string ToString() => View.Name;
        }
    }
}
