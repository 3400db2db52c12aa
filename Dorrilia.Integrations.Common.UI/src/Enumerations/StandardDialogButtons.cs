/*
 * Sort-order value that dialog controllers treat as the cancel/close command.
 */
namespace Dorrilia.Integrations.Common.UI.Enumerations
{
  public enum StandardDialogButtons
  {
      Cancel = -1,
  }
}
