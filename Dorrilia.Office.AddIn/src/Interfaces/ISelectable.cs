/*
 * A settable selection flag plus a read-only flag for selected children.
 */
namespace Dorrilia.Office.AddIn.Interfaces
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }

        bool IsChildSelected { get; }
    }
}
