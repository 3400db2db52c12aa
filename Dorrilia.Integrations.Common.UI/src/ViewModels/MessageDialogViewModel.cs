/*
 * Defines a dialog view model with no members of its own, built through ViewModelBase's
 * parameterless constructor.
 */
using Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses;

namespace Dorrilia.Integrations.Common.UI.ViewModels
{
    public class MessageDialogViewModel : ViewModelBase
    {
        public MessageDialogViewModel()
        {
        }
    }
}
