/*
 * Holds a labelled combo box list and the member currently selected in it.
 */
using System.Collections.Generic;
using System.Linq;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Components.Model {
    public class ReduxComboBoxViewModel {
        public string ListLabel { get; set; }

        public List<ReduxComboBoxItem> ListMembers { get; set; }
        public ReduxComboBoxItem SelectedMember { get; set; }
        public ReduxComboBoxViewModel(string label, List<ReduxComboBoxItem> members, ReduxComboBoxItem SelectedItem = null) {
            ListLabel = label;
            ListMembers = members;
            // Without SelectedItem the first member is chosen. First throws if members is empty or
            // null.
            SelectedMember = SelectedItem ?? members.First();
        }
    }
}
