/*
 * Builds the refresh dialog's tree in one pass. Each tagged shape whose connection id is in the
 * document cache is grouped under a model by ModelId. Each page in its tag becomes a
 * ComponentDimensionViewModel shared by the component and by the model's dimension for that list
 * id. The name and items of that dimension come from the view data read beforehand for the
 * connection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Dorrilia.WPF.UI.Commands;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.Refresh
{
    /// <summary>
    /// The refresh dialog: the document's linked shapes grouped by model, each with the pages stored in its
    /// tag, named and listed from the connections' dimensions read beforehand. Refresh closes the dialog with true; the caller then refreshes Models.
    /// </summary>
    public class RefreshDataViewModel : ViewModelBase
    {
        public RefreshDataViewModel(DocumentCache documentCache, ICollection<DorriliaObject> dorriliaObjects, IDictionary<int, ExecutedDorriliaConnection> viewData)
        {
            // A null cache or connection list gives an empty map, so every shape is skipped and
            // Models stays empty. Duplicate connection ids make ToDictionary throw.
            var connections = documentCache?.Connections?.ToDictionary(c => c.Id) ?? new Dictionary<int, DocumentConnection>();

            foreach (var dorriliaObject in dorriliaObjects.Where(o => o.ShapeTag != null && connections.ContainsKey(o.ConnectionId)))
            {
                var connection = connections[dorriliaObject.ConnectionId];
                // A model is matched by ModelId alone; its display name comes from the first
                // connection seen with that id.
                var model = Models.FirstOrDefault(m => m.ModelId == connection.ModelId);
                if (model == null)
                {
                    model = new DorriliaModelViewModel(connection.ModelId, connection.Model);
                    Models.Add(model);
                }

                var component = new ComponentViewModel(dorriliaObject, connection);
                foreach (var page in dorriliaObject.ShapeTag.ShapePages)
                {
                    var dimension = model.Dimensions.FirstOrDefault(d => d.ListId == page.ListID);
                    if (dimension == null)
                    {
                        // viewData must hold an entry for every connection used here, or the
                        // indexer throws. A list id missing from AllDimensions leaves members at
                        // default, so the name is null and the item list is empty.
                        var members = viewData[connection.Id].AllDimensions.TryGetValue(page.ListID, out var listed) ? listed : default;
                        dimension = new DimensionViewModel(new ModelDimension
                        {
                            Id = page.ListID,
                            Name = members.Item1?.Name,
                            DefaultItemId = page.CurrentPageID,
                            ListItems = new Collection<ModelDimensionListItem>(members.Item2?.Select(m => new ModelDimensionListItem { Key = m.ID, Value = m.Label ?? m.Name }).ToList()
                                ?? new List<ModelDimensionListItem>())
                        });
                        model.Dimensions.Add(dimension);
                    }

                    // The first shape seen for a list id sets the dimension's default page. For
                    // example, shapes on list 7 with pages 10 and 12 give default 10, while each
                    // component keeps its own page.
                    var componentDimension = new ComponentDimensionViewModel(dimension, page.CurrentPageID, page.IsLocked, true);
                    dimension.ComponentDimensions.Add(componentDimension);
                    // The same object sits in both lists, so a change made through the dimension
                    // shows on the component.
                    component.ComponentDimensions.Add(componentDimension);
                }

                model.Components.Add(component);
            }

            // Enabled only when at least one model was built; executing it with a null window
            // throws.
            RefreshCommand = new RelayCommand<Window>(w => w.DialogResult = true, _ => Models.Any());
        }

        public ObservableCollection<DorriliaModelViewModel> Models { get; } = new ObservableCollection<DorriliaModelViewModel>();

        public ICommand RefreshCommand { get; }
    }
}
