namespace Dorrilia.Integrations.Common.UI.Enumerations
{
  /// <summary>
  /// Kind of prompt to offer about an add-in update.
  /// </summary>
  public enum UpdatePromptType
  {
    None,

    Available,

    Deprecated,

    // Names the update prompt (Dorrilia.Plugins.Excel.GUI) uses.
    NoUpdate = None,
    Normal = Available,
    UpdateAvailable = Available,
    UpdateIsDeprecated = Deprecated
  }
}
