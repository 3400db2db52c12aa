namespace Dorrilia.Integrations.Common.UI.Enumerations
{
  /// <summary>
  ///   Defines the type of message being displayed to the user. These are similar to those detailed in <see
  ///   href="https://docs.microsoft.com/en-us/windows/win32/api/winmsgcore/ne-winmsgcore-message_level" />
  /// </summary>
  /// <see cref="Dorrilia.Integrations.Common.UI.Interfaces.IUiMessage"></see>
  public enum UiMessageType
  {
    /// <summary>
    ///   Defines no type of message being displayed to the user. Applies a transparent icon.
    /// </summary>
    None,
    /// <summary>
    ///   Defines an FYI message being displayed to the user. Applies an information icon
    /// </summary>
    Information,

    /// <summary>
    ///   Defines a message that indicates that a condition exists that may require the user to intercede. Applies
    ///   a warning icon
    /// </summary>
    Warning,

    /// <summary>
    ///   Defines a message that indicates that a condition exists that is preventing the user from completing a
    ///   task. Applies a blocked icon.
    /// </summary>
    Blocked,

    /// <summary>
    ///   Defines a message that indicates that a condition exists that requires the user to intercede immediately.
    ///   This is similar to <see cref="Error" /> , however may not be as grave as an exception. Applies a severe
    ///   warning icon.
    /// </summary>
    SevereWarning,

    /// <summary>
    ///   Defines a message that indicates that a condition exists that requires the user to intercede immediately.
    ///   Applies a error icon
    /// </summary>
    Error,

    /// <summary>
    ///   Defines a message that indicates that a condition exists that has completed successfully. Applies a
    ///   success icon
    /// </summary>
    Success,

    NonBlockingError,

    /// <summary>
    ///   A prompt whose text carries a hyperlink (the add-in deprecation prompt).
    /// </summary>
    Hyperlinked,

    /// <summary>
    ///   A prompt with plain supporting text and no hyperlink (the update prompts).
    /// </summary>
    Supporting,

    GeneralNotification = Information
  }
}
