using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Dorrilia.Office.AddIn.UI.WPF.Adorners
{
    /// <summary>
    /// Draws a small plus sign in the top-right corner of the hovered preview cell, showing that
    /// clicking adds the cell to the text template.
    /// </summary>
    public class PlusImageAdorner : Adorner
    {
        private const double Size = 8;

        public PlusImageAdorner(UIElement adornedElement) : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var pen = new Pen(Brushes.DimGray, 2);
            var right = AdornedElement.RenderSize.Width - 2;
            var centreX = right - Size / 2;
            var centreY = 2 + Size / 2;
            drawingContext.DrawLine(pen, new Point(right - Size, centreY), new Point(right, centreY));
            drawingContext.DrawLine(pen, new Point(centreX, 2), new Point(centreX, 2 + Size));
        }
    }
}
