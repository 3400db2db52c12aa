/*
 * A plain mutable bag of what the page selectors show; no property has a default, so the list and
 * dictionaries start as null.
 */
using System.Collections.Generic;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.TaskPane.PageSelectors
{
    /// <summary>
    /// What the page selectors of the selected connection show.
    /// </summary>
    public class PageSelectorViewModel
    {
        public string Workspace { get; set; }
        public string Model { get; set; }
        public string Module { get; set; }
        public List<Dimension> PageDimensions { get; set; }
        /// <summary>
        /// Keyed by dimension id: a list of members per dimension here, and one selected member per
        /// dimension below.
        /// </summary>
        public IDictionary<long, List<DimensionMember>> SelectedMembersByDimensionId { get; set; }
        public IDictionary<long, DimensionMember> SelectedPagesByDimensionId { get; set; }
        public bool ShowSynchronizeWarning { get; set; }
    }
}
