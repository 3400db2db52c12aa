/*
 * Holds one combo box entry: its Id, its display Label, and the ListId of its list.
 */
namespace Dorrilia.Addins.Excel.Components.Model {
    public class ReduxComboBoxItem {
        public string Id { get; set; }
        public string Label { get; set; }
        public string ListId { get; set; }
        public ReduxComboBoxItem(string id, string label, string listId) {
            Id = id;
            Label = label;
            ListId = listId;
        }
    }
}
