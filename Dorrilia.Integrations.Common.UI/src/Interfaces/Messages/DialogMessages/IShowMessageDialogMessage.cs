using System;
using System.Reactive.Subjects;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Enumerations;
using DynamicData;

namespace Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages
{
  /// <remarks>
  ///   <see cref="IShowMessageDialogMessage" /> models an instance of an object that has the
  ///   requisite depenedencies to call into <see cref="ICreateViewMessage" />.   By encapsulating these members into into an object, 
  ///   dependencies can be resolved externally by
  ///   an object that is completely dependent upon the client.  Having a uniform message packaging
  ///   structure also allows us to encode message-fitting members in interface namespaces like Etl.  When
  ///   factoring the package, it is pointless to return child windows to Etl nor is it pointless (incredibly)
  ///   to return text view/text edit tool tips to Etl.  However, all views need at least a title and
  ///   description, and for this reason, it is a reasonable co-factor.
  /// </remarks>
  public interface IShowMessageDialogMessage : ICreateViewMessage,
      IHasId<Guid>,
      IHasIdOfGuid
  {
    /// <summary>
    /// Messages shown in the dialog, keyed by string. The controller binds this cache directly, so
    /// later changes appear in the dialog.
    /// </summary>
    SourceCache<IUiMessage, string> MessagesSourceCache { get; }

    /// <summary>
    /// Dialog buttons keyed by int. An option whose SortOrder is StandardDialogButtons.Cancel
    /// becomes the close command.
    /// </summary>
    SourceCache<ICommandOptions, int> CommandsSourceCache { get; }

    /// <summary>
    ///   The type of UI Message to be displayed. This affects the coloration and iconography of the modal
    /// </summary>
    ISubject<UiMessageType> MessageTypeStream { get; }

    /// <summary>
    ///   The title of the modal
    /// </summary>
    ISubject<string> TitleStream { get; }

    /// <summary>
    ///   Any subTitle or supplemental title information that may need to be displayed to the user
    /// </summary>
    ISubject<string> SubtitleStream { get; }
  }
}
