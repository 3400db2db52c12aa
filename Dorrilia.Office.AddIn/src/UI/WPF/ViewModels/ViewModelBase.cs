using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels
{
    /// <summary>
    /// Base of the wizard and selection view models: raises PropertyChanged by property name.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
