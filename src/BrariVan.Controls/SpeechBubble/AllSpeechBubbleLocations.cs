/*
 * Computes the sixteen candidate top-left positions of a speech bubble around a target, measured
 * from the target's own top-left corner at (0, 0). ArrowDrawing holds the arrow's dimensions and
 * derives how far a straight or 45-degree diagonal arrow reaches. AllSpeechBubbleLocations reads
 * those values. GetAll lazily yields one SpeechBubbleLocation per placement, and each placement
 * method combines one X helper with one Y helper. The side helpers push the bubble past a target
 * edge by the visible arrow length. The shifted helpers slide it along that edge so that the arrow
 * drawn by SpeechArrowLocator is centred on the target's middle.
 */
using System.Collections.Generic;
using System.Windows;
using BrariVan.Common.Extensions;
using BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble;

namespace BrariVan.Controls.SpeechBubble
{
    /// <summary>
    /// A geometrical location of a arrow relative to the speech bubble contents
    /// </summary>
    internal class ArrowDrawing
    {
        /// <summary>
        /// Legth of the invisible bar which connects contents of the speech bubble with its border
        /// </summary>
        internal double Length { get; set; }

        /// <summary>
        /// Thickness of the arrow
        /// </summary>
        internal double Thickness { get; set; }

        /// <summary>
        /// A distance between the arrow and the contents corner
        /// </summary>
        internal double OffsetNearTheCorner { get; set; }

        /// <summary>
        /// Vertical offset between the arrow and the speech bubble center (large side)
        /// </summary>
        internal double OffsetToPopupCenter { get; set; }

        /// <summary>
        /// Length of a diagonal arrow bar
        /// </summary>
        internal double DiagonalArrowLength { get; set; }

        /// <summary>
        /// Thickness of a diagonal arrow bar
        /// </summary>
        internal double DiagonalArrowThickness { get; set; }

        /// <summary>
        /// Length of the visible part that connects the speech bubble and the target
        /// </summary>
        internal double VisibleLength { get { return Length - OffsetToPopupCenter; } }

        /// <summary>
        /// Height of a diagonal arrow bottom bar measured perpendicular to the bar
        /// If arrow is a diagonal, we need to precisely position the top edge of the diagonal arow above the top frame of the speech bubble
        /// </summary>
        internal double ActualDiagonalArrowHeight
        {
            get
            {
                // When IsCloseTo treats the thickness as zero, there is no diagonal bar to clear,
                // so 0 is returned before the ratio below divides by half the thickness.
                if (DiagonalArrowThickness.IsCloseTo(0))
                {
                    return 0;
                }

                var halfOfThickness = DiagonalArrowThickness / 2;
                var angleAtArrowBarEnd = System.Math.Atan(DiagonalArrowLength / halfOfThickness);
                var angleBetweenArrowBarAndVertical = System.Math.PI - (angleAtArrowBarEnd + System.Math.PI * 0.25); //pi * 0.25 is equal to 45 degrees
                var halfHypotenuse = System.Math.Sqrt((halfOfThickness) * (halfOfThickness) + 
                    DiagonalArrowLength * DiagonalArrowLength);
                // Multiplying sin(135° - a) by the hypotenuse reduces to (DiagonalArrowLength +
                // halfOfThickness) / sqrt(2). Example: with length 10 and thickness 4, atan(5) ≈
                // 78.69°, the angle is ≈ 56.31°, the hypotenuse is ≈ 10.198, and the result is ≈
                // 8.485.
                var halfHeight = System.Math.Sin(angleBetweenArrowBarAndVertical) * halfHypotenuse;

                return halfHeight;
            }
        }

        /// <summary>
        /// Horizontal extent of the diagonal bar, built from the same triangle as
        /// ActualDiagonalArrowHeight plus a thickness term.
        /// </summary>
        internal double ActualDiagonalArrowWidth
        {
            get
            {
                if (DiagonalArrowThickness.IsCloseTo(0))
                {
                    return 0;
                }

                var halfOfThickness = DiagonalArrowThickness / 2;
                var angleAtArrowBarEnd = System.Math.Atan(DiagonalArrowLength / halfOfThickness);
                var angleBetweenArrowBarAndVertical = System.Math.PI - (angleAtArrowBarEnd + System.Math.PI * 0.25); //pi * 0.25 is equal to 45 degrees
                var halfHypotenuse = System.Math.Sqrt((halfOfThickness) * (halfOfThickness) +
                    DiagonalArrowLength * DiagonalArrowLength);
                // Multiplying cos(135° - a) by the hypotenuse reduces to (DiagonalArrowLength -
                // halfOfThickness) / sqrt(2); with length 10 and thickness 4 this is ≈ 5.657.
                var halfWidth = System.Math.Cos(angleBetweenArrowBarAndVertical) * halfHypotenuse;

                // Adding the thickness projected at 45° gives (length + half thickness) / sqrt(2),
                // which is the same value ActualDiagonalArrowHeight returns. With length 10 and
                // thickness 4, both are ≈ 8.485.
                var thicknessProjection = DiagonalArrowThickness / System.Math.Sqrt(2);
                return halfWidth + thicknessProjection;
            }
        }

        /// <summary>
        /// A difference between the arrow body lenght and width.   
        /// </summary>
        internal double DiagonalArrowOffset { get { return DiagonalArrowThickness / System.Math.Sqrt(2); } }

        /// <summary>
        /// Corner placements move the bubble this far above or below the target. Example: 8.485 - 4
        /// / sqrt(2) ≈ 5.657.
        /// </summary>
        internal double DiagonalArrowVisibleHeight { get { return ActualDiagonalArrowHeight - DiagonalArrowOffset; } }

        /// <summary>
        /// Horizontal counterpart that corner placements use for X; with the same example it also
        /// gives ≈ 5.657.
        /// </summary>
        internal double DiagonalArrowVisibleWidth { get { return ActualDiagonalArrowWidth - DiagonalArrowOffset; } }
    }

    /// <summary>
    /// Get all possible locations for a speech bubble.
    /// The locations are calculated relatively to the target, which must be hosted inside the canvas.
    /// This a location template, which pixel locations will be set appropriate coordinates.
    /// </summary>
    internal static class AllSpeechBubbleLocations
    {
        /// <summary>
        /// As an iterator, nothing is computed until enumeration, and every enumeration recomputes
        /// all positions from the same arguments. The order runs clockwise from the right side's
        /// bottom through the bottom, left and top sides, with RightMiddle last.
        /// </summary>
        internal static IEnumerable<SpeechBubbleLocation> GetAll(Size popup, Size target, ArrowDrawing arrow)
        {
            yield return RightBottom(popup, target, arrow);
            yield return GetBottomRightCorner(popup, target, arrow);
            yield return BottomRight(popup, target, arrow);
            yield return BottomMiddle(popup, target, arrow);
            yield return BottomLeft(popup, target, arrow);
            yield return BottomLeftCorner(popup, target, arrow);
            yield return LeftBottom(popup, target, arrow);
            yield return LeftMiddle(popup, target, arrow);
            yield return LeftTop(popup, target, arrow);
            yield return TopLeftCorner(popup, target, arrow);
            yield return TopLeft(popup, target, arrow);
            yield return TopMiddle(popup, target, arrow);
            yield return TopRight(popup, target, arrow);
            yield return TopRightCorner(popup, target, arrow);
            yield return RightTop(popup, target, arrow);
            yield return RightMiddle(popup, target, arrow);
        }

        /// <summary>
        /// Places the bubble left of the target with its bottom edge just below the target's
        /// middle, so it extends upward. Example: target 100x40, popup 200x80, VisibleLength 15,
        /// Thickness 10 and OffsetNearTheCorner 6 give (-215, -49).
        /// </summary>
        private static SpeechBubbleLocation LeftTop(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = OnTargetLeftSide(popup, target, arrow, false),
                Y = ShiftedUp(popup, target, arrow)
            };

            return Get(SpeechBubblePlacement.LeftTop, location);
        }

        private static SpeechBubbleLocation LeftMiddle(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = OnTargetLeftSide(popup, target, arrow, false),
                Y = CenterY(popup, target, arrow),
            };

            return Get(SpeechBubblePlacement.LeftMiddle, location);
        }

        private static SpeechBubbleLocation LeftBottom(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = OnTargetLeftSide(popup, target, arrow, false),
                Y = ShiftedBottom(popup, target, arrow)
            };

            return Get(SpeechBubblePlacement.LeftBottom, location);
        }

        /// <summary>
        /// Corner placements pass isCorner true to both helpers. The bubble then sits diagonally
        /// off the target's corner, spaced by the diagonal arrow's visible width and height instead
        /// of VisibleLength.
        /// </summary>
        private static SpeechBubbleLocation BottomLeftCorner(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = OnTargetLeftSide(popup, target, arrow, true),
                Y = OnTargetBottomSide(popup, target, arrow, true)
            };

            return Get(SpeechBubblePlacement.BottomLeftCorner, location);
        }

        private static SpeechBubbleLocation BottomLeft(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = ShiftedLeft(popup, target, arrow),
                Y = OnTargetBottomSide(popup, target, arrow, false)
            };

            return Get(SpeechBubblePlacement.BottomLeft, location);
        }

        private static SpeechBubbleLocation BottomMiddle(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = CenterX(popup, target, arrow),
                Y = OnTargetBottomSide(popup, target, arrow, false)
            };

            return Get(SpeechBubblePlacement.BottomMiddle, location);
        }

        /// <summary>
        /// With the same example, X = 50 - 5 - 6 = 39 and Y = 40 + 15 = 55. SpeechArrowLocator
        /// draws this arrow at content x 6, so it spans 45 to 55 and is centred on the target's
        /// middle at 50.
        /// </summary>
        private static SpeechBubbleLocation BottomRight(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = ShiftedRight(popup, target, arrow),
                Y = OnTargetBottomSide(popup, target, arrow, false)
            };

            return Get(SpeechBubblePlacement.BottomRight, location);
        }

        private static SpeechBubbleLocation GetBottomRightCorner(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = OnTargetRightSide(popup, target, arrow, true),
                Y = OnTargetBottomSide(popup, target, arrow, true)
            };

            return Get(SpeechBubblePlacement.BottomRightCorner, location);
        }

        private static SpeechBubbleLocation RightBottom(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = OnTargetRightSide(popup, target, arrow, false),
                Y = ShiftedBottom(popup, target, arrow)
            };

            return Get(SpeechBubblePlacement.RightBottom, location);
        }

        private static SpeechBubbleLocation RightMiddle(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = OnTargetRightSide(popup, target, arrow, false),
                Y = CenterY(popup, target, arrow),
            };

            return Get(SpeechBubblePlacement.RightMiddle, location);
        }

        private static SpeechBubbleLocation RightTop(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = OnTargetRightSide(popup, target, arrow, false),
                Y = ShiftedUp(popup, target, arrow)
            };

            return Get(SpeechBubblePlacement.RightTop, location);
        }

        private static SpeechBubbleLocation TopRightCorner(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = OnTargetRightSide(popup, target, arrow, true),
                Y = OnTargetTopSide(popup, target, arrow, true)
            };

            return Get(SpeechBubblePlacement.TopRightCorner, location);
        }

        private static SpeechBubbleLocation TopRight(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = ShiftedRight(popup, target, arrow),
                Y = OnTargetTopSide(popup, target, arrow, false)
            };

            return Get(SpeechBubblePlacement.TopRight, location);
        }

        private static SpeechBubbleLocation TopMiddle(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = CenterX(popup, target, arrow),
                Y = OnTargetTopSide(popup, target, arrow, false)
            };

            return Get(SpeechBubblePlacement.TopMiddle, location);
        }

        private static SpeechBubbleLocation TopLeft(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = ShiftedLeft(popup, target, arrow),
                Y = OnTargetTopSide(popup, target, arrow, false)
            };

            return Get(SpeechBubblePlacement.TopLeft, location);
        }

        private static SpeechBubbleLocation TopLeftCorner(Size popup, Size target, ArrowDrawing arrow)
        {
            var location = new Point
            {
                X = OnTargetLeftSide(popup, target, arrow, true),
                Y = OnTargetTopSide(popup, target, arrow, true)
            };

            return Get(SpeechBubblePlacement.TopLeftCorner, location);
        }

        /// <summary>
        /// Only pairs the placement with the coordinate; the coordinate stays relative to the
        /// target's top-left corner.
        /// </summary>
        private static SpeechBubbleLocation Get(SpeechBubblePlacement placement, Point location)
        {
            return new SpeechBubbleLocation
            {
                Placement = placement,
                Coordinate = location,
            };
        }

        /// <summary>
        /// Centres the bubble on the target: a target 100 wide and a popup 200 wide give 50 - 100 =
        /// -50.
        /// </summary>
        private static double CenterX(Size popup, Size target, ArrowDrawing arrow)
        {
            return target.Width / 2 - popup.Width / 2;
        }

        private static double CenterY(Size popup, Size target, ArrowDrawing arrow)
        {
            return target.Height / 2 - popup.Height / 2;
        }

        /// <summary>
        /// Puts the bubble's left edge half an arrow thickness plus OffsetNearTheCorner left of the
        /// target's centre. An arrow drawn OffsetNearTheCorner in from that edge is then centred on
        /// the target, and the bubble extends to the right.
        /// </summary>
        private static double ShiftedRight(Size popup, Size target, ArrowDrawing arrow)
        {
            return target.Width / 2 - arrow.Thickness / 2 - arrow.OffsetNearTheCorner;
        }

        /// <summary>
        /// Mirror of ShiftedRight: the bubble's right edge lands the same distance right of the
        /// centre, so the bubble extends to the left.
        /// </summary>
        private static double ShiftedLeft(Size popup, Size target, ArrowDrawing arrow)
        {
            return target.Width / 2 + arrow.Thickness / 2 + arrow.OffsetNearTheCorner - popup.Width;
        }

        /// <summary>
        /// The bubble's bottom edge lands half a thickness plus OffsetNearTheCorner below the
        /// target's centre, so the bubble extends upward; for example, 20 + 5 + 6 - 80 = -49.
        /// </summary>
        private static double ShiftedUp(Size popup, Size target, ArrowDrawing arrow)
        {
            return target.Height / 2 + arrow.Thickness / 2 + arrow.OffsetNearTheCorner - popup.Height;
        }

        /// <summary>
        /// The bubble's top edge lands the same distance above the centre, so the bubble extends
        /// downward.
        /// </summary>
        private static double ShiftedBottom(Size popup, Size target, ArrowDrawing arrow)
        {
            return target.Height / 2 - arrow.Thickness / 2 - arrow.OffsetNearTheCorner;
        }

        /// <summary>
        /// The result is negative: the bubble's right edge ends the visible arrow length left of
        /// the target's left edge at 0, for example -(200 + 15) = -215.
        /// </summary>
        private static double OnTargetLeftSide(Size popup, Size target, ArrowDrawing arrow, bool isCorner)
        {
            var visibleArrowLenght = isCorner ? arrow.DiagonalArrowVisibleWidth : arrow.VisibleLength;
            return -1 * (popup.Width + visibleArrowLenght);
        }

        /// <summary>
        /// The bubble's left edge starts the visible arrow length past the target's right edge.
        /// </summary>
        private static double OnTargetRightSide(Size popup, Size target, ArrowDrawing arrow, bool isCorner)
        {
            var visibleArrowLenght = isCorner ? arrow.DiagonalArrowVisibleWidth : arrow.VisibleLength;
            return target.Width + visibleArrowLenght;
        }

        /// <summary>
        /// For corners this uses the diagonal height rather than the width, placing the bubble's
        /// bottom edge that far above the target's top.
        /// </summary>
        private static double OnTargetTopSide(Size popup, Size target, ArrowDrawing arrow, bool isCorner)
        {
            var visibleArrowLenght = isCorner ? arrow.DiagonalArrowVisibleHeight : arrow.VisibleLength;
            return -1 * (popup.Height + visibleArrowLenght);
        }

        /// <summary>
        /// The bubble's top edge starts the visible arrow length below the target's bottom edge,
        /// for example 40 + 15 = 55.
        /// </summary>
        private static double OnTargetBottomSide(Size popup, Size target, ArrowDrawing arrow, bool isCorner)
        {
            var visibleArrowLenght = isCorner ? arrow.DiagonalArrowVisibleHeight : arrow.VisibleLength;
            return target.Height + visibleArrowLenght;
        }
    }
}
