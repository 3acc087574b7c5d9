/*
 * Draws a dashed, filled selection rectangle over an element, running from a fixed start point to
 * a settable end point, using lasso brushes looked up as resources.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using BrariVan.Controls.StyleDictionaries;

namespace BrariVan.Controls.Behaviors
{
    public class RubberbandAdorner : System.Windows.Documents.Adorner
    {
        private readonly Point _startPoint;

        public RubberbandAdorner(UIElement adornedElement, Point startPoint)
            : base(adornedElement)
        {
            // A dash array of one value gives equal dashes and gaps, each four times the 1.0 pen
            // thickness, starting 2 units into the pattern.
            BorderPen = new Pen((Brush)TryFindResource(CommonBrushes.ABLassoBorderBrushKey), 1.0)
            {
                DashStyle = new DashStyle(new[] { 4.0 }, 2.0)
            };

            FillBrush = (Brush)TryFindResource(CommonBrushes.ABLassoBackgroundBrushKey);

            _startPoint = startPoint;
        }

        public Point? EndPoint { private get; set; }

        /// <summary>
        /// Rect orders the corners itself, so dragging up and left also works: start (10,10) and
        /// end (4,6) give X 4, Y 6, width 6, height 4. With no end point yet it is an empty
        /// rectangle at the start.
        /// </summary>
        public Rect LassoRect => new Rect(_startPoint, EndPoint ?? _startPoint);

        public Pen BorderPen { get; set; }

        public Brush FillBrush { get; set; }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // The rectangle is rebuilt from the latest EndPoint on every render.
            dc.DrawRectangle(FillBrush, BorderPen, LassoRect);
        }
    }
}
