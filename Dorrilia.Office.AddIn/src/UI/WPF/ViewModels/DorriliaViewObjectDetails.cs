namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels
{
    /// <summary>
    /// Name and id of one source object (customer, model, module or view) shown in edit mode.
    /// </summary>
    public class DorriliaViewObjectDetails
    {
        public DorriliaViewObjectDetails(string name, string id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }

        public string Id { get; }

        public override string ToString() => Name;
    }
}
