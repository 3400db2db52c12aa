using System;

// The older names Dorrilia.Addins.Excel uses for Dorrilia.WPF.UI's view-model base and command (Dorrilia.WPF.UI).
namespace Dorrilia.UI.ViewModels
{
    public abstract class BaseViewModel : Dorrilia.WPF.UI.ViewModels.BaseViewModel { }
}

namespace Dorrilia.UI.Classes
{
    public class RelayCommand : Dorrilia.WPF.UI.Commands.RelayCommand
    {
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null) : base(execute, canExecute) { }
    }
}
