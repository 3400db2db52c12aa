/*
 * Marks a type that carries a sheet id as a long.
 */
namespace Dorrilia.Integrations.Connection.Interfaces
{
    public interface IHasSheetId
    {
        long SheetId { get; }
    }
}
