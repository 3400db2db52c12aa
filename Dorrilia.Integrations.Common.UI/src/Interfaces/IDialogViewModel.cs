using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages;
using Dorrilia.Integrations.Common.UI.ViewModels;
using DynamicData;
using DynamicData.Binding;
using System.Windows.Input;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  /// <summary>
  /// Common shape of a dialog view model, identified by a Guid and carrying a message type.
  /// </summary>
  public interface IDialogViewModel : INotifyPropertyChanged, IHasIdOfGuid, IHasId<Guid>, IHasUiMessageType
  {
    /// <summary>
    /// Holds the callback that closes the dialog; it can be assigned only once.
    /// </summary>
    SingleAssignmentDisposable CloseDialogCallBackDisposable { get; }

      /// <summary>
      /// Working list of commands associated with the dialog
      /// </summary>
      /// <remarks>
      /// This list cache is in sync with the <see cref="IShowMessageDialogMessage.CommandsSourceCache"/> commands list
      /// and is linked / synced with <see cref="Commands"/> observable collection.
      /// </remarks>
    SourceCache<ICommandOptions, int> CommandCache { get; set; }

    IObservableCollection<CommandViewModel> Commands { get; }

    string Title { get; }

    /// <summary>
    /// Follows the visibility of the cancel command.
    /// </summary>
    bool CloseButtonIsVisible { get; }

    /// <summary>
    /// The cancel button's command, if one exists.
    /// </summary>
    ICommand CloseCommand { get; }
  }
}
