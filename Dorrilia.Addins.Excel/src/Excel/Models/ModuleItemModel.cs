/*
 * Item model for a module that adds a read-only cell count to the id and name from ItemModel.
 */
namespace Dorrilia.Addins.Excel.Models
{
    public class ModuleItemModel : ItemModel
    {
        public long CellCount { get; }

        public ModuleItemModel(string id, string name, long cellCount) : base(id, name)
        {
            CellCount = cellCount;
        }
    }
}
