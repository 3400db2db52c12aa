namespace Dorrilia.Integrations.Common.UI.Enumerations
{
  /// <summary>
  ///   Defines the various places that it's possible to dock part of the UI.
  /// </summary>
  /// <remarks>
  ///   these are used by the client, like Excel, to dock userConrols. It's important that
  ///   the order of keys is not changed because the DockPositions for tasks pains are saved
  ///   an an Int in the client
  /// </remarks>
  public enum DockPosition
  {
    /// <summary>
    ///   Left
    /// </summary>
    Left = 0,

    /// <summary>
    ///   Top
    /// </summary>
    Top = 1,

    /// <summary>
    ///   Right
    /// </summary>
    Right = 2,

    /// <summary>
    ///   Bottom
    /// </summary>
    Bottom = 3,

    /// <summary>
    ///   Floating
    /// </summary>
    Floating = 4
  }
}
