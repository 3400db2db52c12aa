namespace Dorrilia.Integrations.Common.UI.Enumerations
{
  /// <summary>
  ///   Functionally, this is no different to <see cref="UiMessageType" />, however, we do not want designating a
  ///   validation result as a Severe Warning, or an Error as this is a restriction.
  /// </summary>
  public enum ValidationResultType
  {
    /// <summary>
    ///   Defines no type of validation result, it's possible that no designation is needed when only designating a
    ///   result message.
    /// </summary>
    None,

    /// <summary>
    ///   Defines an FYI message, that is part of the validation process
    /// </summary>
    Information,

    /// <summary>
    ///   Defines a warning message, that is part of the validation process, that indicates that a condition exists
    ///   that may require the user to intercede.
    /// </summary>
    Warning,

    /// <summary>
    ///   Defines an error message, that is part of the validation process, that indicates that a condition exists
    ///   that requires the user to intercede immediately.
    /// </summary>
    Error
  }
}
