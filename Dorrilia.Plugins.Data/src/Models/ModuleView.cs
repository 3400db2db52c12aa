/*
 * A module view's numeric identifier and name, both freely settable.
 */
namespace Dorrilia.Plugins.Data.Models
{
    public class ModuleView
    {
        public virtual long ID { get; set; }
        public virtual string Name { get; set; }
    }
}
