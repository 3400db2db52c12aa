/*
 * Gives a pivotable item an ID, a name and a member count.
 */
namespace Dorrilia.Plugins.Data.Models
{
    public interface IPivotable
    {
        long ID { get; set; }
        string Name { get; set; }
        int MemberCount { get; set; }
    }
}
