using System.Windows;

namespace Dorrilia.Office.ClientLibrary.Utility
{
  public static class Utility
  {
    public const string DOLLAR_SIGN = "$";
    public const string POUND_SIGN = "£";
    public const string YUAN_YEN_SIGN = "¥";
    public const string EURO_SIGN = "€";

    /// <summary>
    /// Divides every value by 0.75, so a rect 30 from the left and 75 wide becomes 40 from the left
    /// and 100 wide.
    /// </summary>
    public static System.Windows.Rect ConvertPixelsToWpfUnits(System.Windows.Rect rect)
    {
      // convert ui number of pixels to wpf units: https://docs.microsoft.com/en-us/dotnet/framework/wpf/graphics-multimedia/wpf-units
      // 1 wpf unit = 1/96 inches
      // 0.75 px = 1/96 inches
      // 1 px = 4/3wpf
      return new System.Windows.Rect(rect.Left / 0.75, rect.Top / 0.75, rect.Width / 0.75, rect.Height / 0.75);
    }
  }
}
