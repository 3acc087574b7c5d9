/*
 * Builds a clip geometry for a rectangle with four rounded corners from a multi-binding of width,
 * height, CornerRadius and Thickness, with an optional offset given as the converter parameter.
 * Convert reads the inputs, defaulting any that are missing, and returns a plain rectangle when
 * the size is degenerate. GetRoundRectangle gives each corner a box sized by its radius less the
 * adjacent border widths, shrinks boxes that overlap, and traces a closed, filled path of four
 * clockwise arcs joined by straight edges.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace BrariVan.Controls.Converters
{
    using Media = System.Windows.Media;

    /// <summary>
    /// Converter which makes possible to clip <see cref="Grid"/> with the rounded rect.
    /// </summary>
    public class RoundedRectClipConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double width = 0;
            double height = 0;
            var cornerRadius = new CornerRadius(0.0);
            var thickness = new Thickness(0.0);

            // Anything other than exactly four values leaves every input at zero, and any value
            // not of the expected boxed type also reads as zero, so the result is an empty
            // rectangle rather than an exception.
            if (values != null && values.Length == 4)
            {
                width = (values[0] as double?).GetValueOrDefault();
                height = (values[1] as double?).GetValueOrDefault();
                cornerRadius = (values[2] as CornerRadius?).GetValueOrDefault();
                thickness = (values[3] as Thickness?).GetValueOrDefault();
            }

            double x = 0;
            double y = 0;
            // A list of exactly two doubles offsets the rectangle, so 5.0 and 3.0 place it at (5,
            // 3); a boxed int in the list reads as 0.
            if (parameter is IList lt && lt.Count == 2)
            {
                x = (lt[0] as double?).GetValueOrDefault();
                y = (lt[1] as double?).GetValueOrDefault();
            }

            Rect baseRect = new Rect(x, y, width, height);

            // A zero or negative width or height leaves no room for corners, so a plain rectangle
            // is returned.
            if (width < Double.Epsilon || height < Double.Epsilon)
            {
                return new RectangleGeometry(baseRect);
            }

            return GetRoundRectangle(baseRect, thickness, cornerRadius);
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();

        /// <summary>
        /// Each corner gets a bounding box whose size is its radius less the border thickness on
        /// its two sides, and its arc is drawn inside that box.
        /// </summary>
        private static Media.Geometry GetRoundRectangle(Rect baseRect, Thickness thickness, CornerRadius cornerRadius)
        {
            // CornerRadius is a struct passed by value, so clamping negative radii here changes
            // only the local copy.
            if (cornerRadius.TopLeft < Double.Epsilon) { cornerRadius.TopLeft = 0; }
            if (cornerRadius.TopRight < Double.Epsilon) { cornerRadius.TopRight = 0; }
            if (cornerRadius.BottomLeft < Double.Epsilon) { cornerRadius.BottomLeft = 0; }
            if (cornerRadius.BottomRight < Double.Epsilon) { cornerRadius.BottomRight = 0; }

            // Negative border widths are treated as zero so they cannot enlarge a corner box.
            double left = thickness.Left * 1;
            if (left < Double.Epsilon) { left = 0; }
            double top = thickness.Top * 1;
            if (top < Double.Epsilon) { top = 0; }
            double right = thickness.Right * 1;
            if (right < Double.Epsilon) { right = 0; }
            double bottom = thickness.Bottom * 1;
            if (bottom < Double.Epsilon) { bottom = 0; }

            Rect topLeftRect = new Rect(baseRect.Location.X,
                                        baseRect.Location.Y,
                                        Math.Max(0, cornerRadius.TopLeft - left),
                                        Math.Max(0, cornerRadius.TopLeft - top));
            // The box ends exactly on the base rectangle's right edge: with width 100, radius 10
            // and right border 2, X is 92 and width is 8.
            Rect topRightRect = new Rect(baseRect.Location.X + baseRect.Width - cornerRadius.TopRight + right,
                                         baseRect.Location.Y,
                                         Math.Max(0, cornerRadius.TopRight - right),
                                         Math.Max(0, cornerRadius.TopRight - top));
            // Shifted the same way on both axes, so this box ends on the base rectangle's right
            // and bottom edges.
            Rect bottomRightRect = new Rect(baseRect.Location.X + baseRect.Width - cornerRadius.BottomRight + right,
                                            baseRect.Location.Y + baseRect.Height - cornerRadius.BottomRight + bottom,
                                            Math.Max(0, cornerRadius.BottomRight - right),
                                            Math.Max(0, cornerRadius.BottomRight - bottom));
            Rect bottomLeftRect = new Rect(baseRect.Location.X,
                                           baseRect.Location.Y + baseRect.Height - cornerRadius.BottomLeft + bottom,
                                           Math.Max(0, cornerRadius.BottomLeft - left),
                                           Math.Max(0, cornerRadius.BottomLeft - bottom));

            // Overlapping neighbours share the side in proportion to their sizes: width 100 with
            // boxes 80 and 40 wide gives 80/120*100 ≈ 66.7 to the left box and 33.3 to the right.
            // The checks run top, right, bottom, left, each using boxes already changed by earlier
            // ones.
            if (topLeftRect.Right > topRightRect.Left)
            {
                double hallfWidth = topLeftRect.Width / (topLeftRect.Width + topRightRect.Width) * baseRect.Width;
                topLeftRect = new Rect(topLeftRect.Location.X, topLeftRect.Location.Y, hallfWidth, topLeftRect.Height);
                topRightRect = new Rect(baseRect.Left + hallfWidth, topRightRect.Location.Y, Math.Max(0, baseRect.Width - hallfWidth), topRightRect.Height);
            }
            if (topRightRect.Bottom > bottomRightRect.Top)
            {
                double halfHeight = topRightRect.Height / (topRightRect.Height + bottomRightRect.Height) * baseRect.Height;
                topRightRect = new Rect(topRightRect.Location.X, topRightRect.Location.Y, topRightRect.Width, halfHeight);
                bottomRightRect = new Rect(bottomRightRect.Location.X, baseRect.Top + halfHeight, bottomRightRect.Width, Math.Max(0, baseRect.Height - halfHeight));
            }
            if (bottomRightRect.Left < bottomLeftRect.Right)
            {
                double halfWidth = bottomLeftRect.Width / (bottomLeftRect.Width + bottomRightRect.Width) * baseRect.Width;
                bottomLeftRect = new Rect(bottomLeftRect.Location.X, bottomLeftRect.Location.Y, halfWidth, bottomLeftRect.Height);
                bottomRightRect = new Rect(baseRect.Left + halfWidth, bottomRightRect.Location.Y, Math.Max(0, baseRect.Width - halfWidth), bottomRightRect.Height);
            }
            if (bottomLeftRect.Top < topLeftRect.Bottom)
            {
                double halfHeight = topLeftRect.Height / (topLeftRect.Height + bottomLeftRect.Height) * baseRect.Height;
                topLeftRect = new Rect(topLeftRect.Location.X, topLeftRect.Location.Y, topLeftRect.Width, halfHeight);
                bottomLeftRect = new Rect(bottomLeftRect.Location.X, baseRect.Top + halfHeight, bottomLeftRect.Width, Math.Max(0, baseRect.Height - halfHeight));
            }

            // Starting at the lower end of the top-left arc, the figure runs clockwise, each arc
            // followed by a line to the next one; isClosed supplies the final left edge.
            var roundedRect = new StreamGeometry();
            using (var context = roundedRect.Open())
            {
                context.BeginFigure(topLeftRect.BottomLeft, isFilled: true, isClosed: true);
                context.ArcTo(topLeftRect.TopRight, topLeftRect.Size, 0, false, SweepDirection.Clockwise, isStroked: true, isSmoothJoin: true);
                context.LineTo(topRightRect.TopLeft, isStroked: true, isSmoothJoin: true);

                context.ArcTo(topRightRect.BottomRight, topRightRect.Size, 0, false, SweepDirection.Clockwise, isStroked: true, isSmoothJoin: true);
                context.LineTo(bottomRightRect.TopRight, isStroked: true, isSmoothJoin: true);

                context.ArcTo(bottomRightRect.BottomLeft, bottomRightRect.Size, 0, false, SweepDirection.Clockwise, isStroked: true, isSmoothJoin: true);
                context.LineTo(bottomLeftRect.BottomRight, isStroked: true, isSmoothJoin: true);

                context.ArcTo(bottomLeftRect.TopLeft, bottomLeftRect.Size, 0, false, SweepDirection.Clockwise, isStroked: true, isSmoothJoin: true);
            }

            return roundedRect;
        }
    }
}
