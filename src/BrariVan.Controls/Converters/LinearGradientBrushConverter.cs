using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace BrariVan.Controls.Converters
{
    /// <summary>
    /// Converter from <see cref="Color"/> to <see cref="Brush"/> for gradient featured brushes for <see cref="LinearGradientBrush"/> based on given color
    /// </summary>
    [ValueConversion (typeof (Color), typeof (Brush))]
    internal sealed class LinearGradientBrushConverter : IValueConverter
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets alpha for semi-transparency multiplier
        /// </summary>
        public Double Alpha { get; set; }

        /// <summary>
        /// Gets or sets the starting two-dimensional coordinates (relative to the bounding box) of the first color in the linear gradient
        /// </summary>
        public Point StartPoint
        {
            get { return _startPoint; }
            set { _startPoint = value; }
        }

        /// <summary>
        /// Gets or sets the ending two-dimensional coordinates (relative to the bounding box) of the last color in the linear gradient
        /// </summary>
        public Point EndPoint
        {
            get { return _endPoint; }
            set { _endPoint = value; }
        }

        #endregion Public Properties

        #region Interface Implementations

        /// <summary>
        /// Fades the colour toward a copy whose alpha is scaled by Alpha. Anything that is not a
        /// Color, including null, yields UnsetValue so the binding falls back. The brush is frozen,
        /// so it cannot be modified and can be shared across threads.
        /// </summary>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Resolving value of type Color 
            if (!(value is Color)) { return DependencyProperty.UnsetValue; }

            // Getting value of type Color 
            Color resolvedSourceColor = (Color)value;
            // Calculating value of type Color which represents semi-transparent version of resolved source color
            Color resolvedTargetColor = Color.FromArgb (System.Convert.ToByte (Math.Truncate (resolvedSourceColor.A * this.Alpha)), resolvedSourceColor.R, resolvedSourceColor.G, resolvedSourceColor.B);

            // Initializing new instance of type LinearGradientBrush based on resolved colors
            LinearGradientBrush gradientBrush = new LinearGradientBrush (resolvedSourceColor, resolvedTargetColor, this.StartPoint, this.EndPoint);

            // Optimizing the instance of type LinearGradientBrush 
            gradientBrush.Freeze();

            // Returning the instance of type LinearGradientBrush as the result of the conversion
            return gradientBrush;
        }

        public Object ConvertBack (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion Interface Implementations

        /// <summary>
        /// Points are relative to the bounding box, so by default the source colour sits at the
        /// bottom and the scaled colour at the top.
        /// </summary>
        private Point _startPoint = new Point (0, 1);
        private Point _endPoint = new Point (0, 0);
    }
}
