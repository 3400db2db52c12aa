using System.Collections.ObjectModel;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.Refresh
{
    /// <summary>
    /// The components of one model and the page dimensions they share (a global page choice per dimension).
    /// </summary>
    public class DorriliaModelViewModel : ViewModelBase
    {
        public DorriliaModelViewModel(string modelId, string modelName)
        {
            ModelId = modelId;
            ModelName = modelName;
        }

        public string ModelId { get; }

        public string ModelName { get; }

        public ObservableCollection<ComponentViewModel> Components { get; } = new ObservableCollection<ComponentViewModel>();

        public ObservableCollection<DimensionViewModel> Dimensions { get; } = new ObservableCollection<DimensionViewModel>();
    }
}
