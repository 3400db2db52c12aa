using System.Windows;

namespace Dorrilia.Office.Utilities
{
    public static class Rendering
    {
        public static Rect ConvertPixelsToWpfUnits(Rect rect)
        {
            // Dividing by 0.75 scales by 96/72; for example 72 pixels becomes 96 units.
            const double dpi = 0.75; // WPF unit is 1/96 of an inch, at 72dpi it is 0.75 times the value in inches.
            return new Rect(rect.Left / dpi, rect.Top / dpi, rect.Width / dpi, rect.Height / dpi);
        }
    }
}
