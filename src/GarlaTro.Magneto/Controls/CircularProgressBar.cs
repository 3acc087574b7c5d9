namespace GarlaTro.Magneto.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Finite progress shown as a ring that fills clockwise from the top. The value follows
    /// ActiveStage.ProgressRaw (0 to 100) of the splash screen holding it; the ring takes the size
    /// of its cell, which the indefinite <see cref="ProgressIndicator"/> beside it sets, and draws
    /// with the same white stroke.
    /// </summary>
    internal sealed class CircularProgressBar : RangeBase
    {
        private const double StrokeThickness = 2;

        public CircularProgressBar()
        {
            this.Minimum = 0;
            this.Maximum = 100;
            this.SetBinding(
                ValueProperty,
                new Binding("ActiveStage.ProgressRaw")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(UserControl), 1)
                });
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            double size = Math.Min(this.ActualWidth, this.ActualHeight);
            double fraction = (this.Value - this.Minimum) / (this.Maximum - this.Minimum);
            if (size <= StrokeThickness || fraction <= 0)
            {
                return;
            }

            var pen = new Pen(Brushes.White, StrokeThickness);
            double radius = (size - StrokeThickness) / 2;
            var center = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            if (fraction >= 1)
            {
                drawingContext.DrawEllipse(null, pen, center, radius, radius);
                return;
            }

            double angle = fraction * 2 * Math.PI;
            var figure = new PathFigure { StartPoint = new Point(center.X, center.Y - radius) };
            figure.Segments.Add(new ArcSegment(
                new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle)),
                new Size(radius, radius),
                0,
                fraction > 0.5,
                SweepDirection.Clockwise,
                true));
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            drawingContext.DrawGeometry(null, pen, geometry);
        }
    }
}
