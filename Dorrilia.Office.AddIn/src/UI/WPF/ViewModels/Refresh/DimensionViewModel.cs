/*
 * Wraps a model dimension for the refresh view: the constructor copies its id, name, default item
 * and list items into view items, Convert builds a new model back from them, and setting the
 * global selection pushes it into the component dimensions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dorrilia.Office.BusinessLibrary.Data.Models;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.Refresh
{

    public class DimensionViewModel
    {
        private long selectedGlobalDimension;
        public long ListId { get; set; }
        public string ListName { get; set; }
        public long DefaultPageId { get; set; }
        /// <summary>
        /// Single throws unless exactly one item has DefaultPageId as its key.
        /// </summary>
        public string DefaultPageName => Items.Single(a => a.Key == DefaultPageId).Value;
        public ICollection<DimensionItemViewModel> Items { get; set; }
        public ICollection<ComponentDimensionViewModel> ComponentDimensions { get; set; }

        public long SelectedGlobalDimension
        {
            get => selectedGlobalDimension;
            set
            {
                selectedGlobalDimension = value;

                // Only component dimensions that already hold a positive selection and are not
                // locked follow the new value; those at zero or locked keep their own.
                foreach (var componentList in ComponentDimensions.Where(x => x.SelectedItemId > 0 && !x.IsLocked))
                {
                    componentList.SelectedItemId = value;
                }
            }
        }

        public DimensionViewModel(ModelDimension dimension)
        {
            ListId = dimension.Id;
            ListName = dimension.Name;
            DefaultPageId = dimension.DefaultItemId;
            Items = new List<DimensionItemViewModel>();
            ComponentDimensions = new List<ComponentDimensionViewModel>();

            dimension.ListItems.ToList().ForEach(a => { Items.Add(new DimensionItemViewModel(a)); });
        }

        /// <summary>
        /// The component dimensions and the global selection are not carried into the returned
        /// model.
        /// </summary>
        public ModelDimension Convert()
        {
            var response = new ModelDimension();
            response.Id = ListId;
            response.Name = ListName;
            response.DefaultItemId = DefaultPageId;
            response.ListItems = new Collection<ModelDimensionListItem>();
            Items.ToList().ForEach(a =>
            {
                response.ListItems.Add(new ModelDimensionListItem { Key = a.Key, Value = a.Value });
            });
            return response;
        }
    }
}
