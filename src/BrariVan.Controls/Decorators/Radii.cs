/*
 * Holds two radii per corner, one for each side meeting at that corner, derived from a
 * CornerRadius and a border Thickness. CreateInner shrinks each radius by half the adjacent side's
 * thickness and CreateOuter grows it by the same amount. This gives the curves just inside and
 * just outside the centre line of the border.
 */
namespace BrariVan.Controls.Decorators
{
    using System;
    using System.Windows;

    using BrariVan.Common.Extensions;

    /// <summary>
    ///     Stores eight border radius values
    ///     Used to make calculations easier
    /// </summary>
    internal struct Radii
    {
        /// <summary>
        /// Fields are named side first, then corner: _leftTop is the radius along the left side at
        /// the top-left corner, and _topLeft is the one along the top side at the same corner.
        /// </summary>
        private double _leftTop;
        private double _topLeft;
        private double _topRight;
        private double _rightTop;
        private double _rightBottom;
        private double _bottomRight;
        private double _bottomLeft;
        private double _leftBottom;

        public double LeftTop => this._leftTop;

        public double TopLeft => this._topLeft;

        public double TopRight => this._topRight;

        public double RightTop => this._rightTop;

        public double RightBottom => this._rightBottom;

        public double BottomRight => this._bottomRight;

        public double BottomLeft => this._bottomLeft;

        public double LeftBottom => this._leftBottom;

        /// <summary>Radii for the inner border taking into account border thickness</summary>
        public static Radii CreateInner(CornerRadius cornerRadius, Thickness border)
        {
            // Example: TopLeft 10 with border Left 4 and Top 2 gives _leftTop 8 and _topLeft 9. A
            // radius smaller than half the border clamps to 0.
            double halfLeft = 0.5 * border.Left;
            double halfTop = 0.5 * border.Top;
            double halfRight = 0.5 * border.Right;
            double halfBottom = 0.5 * border.Bottom;

            return new Radii
            {
                _leftTop = Math.Max(0.0, cornerRadius.TopLeft - halfLeft),
                _topLeft = Math.Max(0.0, cornerRadius.TopLeft - halfTop),
                _topRight = Math.Max(0.0, cornerRadius.TopRight - halfTop),
                _rightTop = Math.Max(0.0, cornerRadius.TopRight - halfRight),
                _rightBottom = Math.Max(0.0, cornerRadius.BottomRight - halfRight),
                _bottomRight = Math.Max(0.0, cornerRadius.BottomRight - halfBottom),
                _bottomLeft = Math.Max(0.0, cornerRadius.BottomLeft - halfBottom),
                _leftBottom = Math.Max(0.0, cornerRadius.BottomLeft - halfLeft),
            };
        }

        /// <summary>Radii for the outer edge of a border</summary>
        public static Radii CreateOuter(CornerRadius cornerRadius, Thickness border)
        {
            double halfLeft = 0.5 * border.Left;
            double halfTop = 0.5 * border.Top;
            double halfRight = 0.5 * border.Right;
            double halfBottom = 0.5 * border.Bottom;

            // Unlike CreateInner, a corner whose radius is close to 0, as judged by IsCloseTo,
            // stays 0 on both sides, so a square corner is not rounded by the border thickness.
            // Example: TopLeft 10 with Left 4 and Top 2 gives _leftTop 12 and _topLeft 11, while
            // TopLeft 0 gives 0 and 0.
            Radii radii = default(Radii);

            if (cornerRadius.TopLeft.IsCloseTo(0))
            {
                radii._leftTop = radii._topLeft = 0.0;
            }
            else
            {
                radii._leftTop = cornerRadius.TopLeft + halfLeft;
                radii._topLeft = cornerRadius.TopLeft + halfTop;
            }

            if (cornerRadius.TopRight.IsCloseTo(0))
            {
                radii._topRight = radii._rightTop = 0.0;
            }
            else
            {
                radii._topRight = cornerRadius.TopRight + halfTop;
                radii._rightTop = cornerRadius.TopRight + halfRight;
            }

            if (cornerRadius.BottomRight.IsCloseTo(0))
            {
                radii._rightBottom = radii._bottomRight = 0.0;
            }
            else
            {
                radii._rightBottom = cornerRadius.BottomRight + halfRight;
                radii._bottomRight = cornerRadius.BottomRight + halfBottom;
            }

            if (cornerRadius.BottomLeft.IsCloseTo(0))
            {
                radii._bottomLeft = radii._leftBottom = 0.0;
            }
            else
            {
                radii._bottomLeft = cornerRadius.BottomLeft + halfBottom;
                radii._leftBottom = cornerRadius.BottomLeft + halfLeft;
            }

            return radii;
        }
    }
}
