/*
 * Holds a customer's ID and name as settable strings.
 */
namespace Dorrilia.Plugins.Data.Models
{
    public class Customer
    {
        public virtual string ID { get; set; }
        public virtual string Name { get; set; }
    }
}
