namespace Dorrilia.Addins.Excel.Models
{
    /// <summary>
    /// One entry of a wizard list (workspace, model, module, dimension): its id as text and its name.
    /// </summary>
    public class ItemModel
    {
        public ItemModel(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
    }
}
