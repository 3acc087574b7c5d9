using System;
using System.Windows;
using BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble;

namespace BrariVan.Controls.SpeechBubble
{
    /// <summary>
    /// Positions an arrow of a speech bubble withing a contents    
    /// </summary>
    internal static class SpeechArrowLocator
    {
        /// <summary>
        /// Make all calculations in default coordinates. For example, for a bottom top arrow (x: 0, y: 0) is located at the bottom left corner.
        /// Top right corner is shifted right on the value equal to the arrow thickness.
        /// </summary>
        internal static Point GetLocation(SpeechBubblePlacement placement, ArrowDrawing arrow, Size contentSize)
        {
            // The rect starts at (0,0), so rect.Width, rect.Bottom and rect.BottomRight are sizes
            // of the content.
            var rect = new Rect(contentSize);

            switch (placement)
            {
                // Arrow coordinates are relative to the content; negative values put the arrow
                // outside its top or left edge.
                case SpeechBubblePlacement.BottomRightCorner:
                    return new Point(-arrow.DiagonalArrowVisibleWidth,
                        -arrow.DiagonalArrowVisibleHeight);

                case SpeechBubblePlacement.BottomLeftCorner:
                    return new Point(rect.Width,
                        -arrow.DiagonalArrowVisibleHeight);

                case SpeechBubblePlacement.TopLeftCorner:
                    // Refers to the bottom-right corner of the arrow body, measured from the top,
                    // with a gap equal to the offset on the bottom side.
                    return rect.BottomRight;//there we deal with the right bottom corner of an arrow body.
                //The location is from the top, and on the bottom side there is a gap equal to offset.

                case SpeechBubblePlacement.TopRightCorner:
                    return new Point(-arrow.DiagonalArrowVisibleWidth,
                        rect.Bottom);

                case SpeechBubblePlacement.BottomRight:
                    // Mirrors AllSpeechBubbleLocations.ShiftedRight: the arrow sits at
                    // OffsetNearTheCorner from the left edge, above the content.
                    return new Point(arrow.OffsetNearTheCorner, -1 * (arrow.VisibleLength));

                case SpeechBubblePlacement.BottomMiddle:
                    return new Point(
                        rect.Width / 2 - arrow.Thickness / 2,
                        -1 * (arrow.VisibleLength));

                case SpeechBubblePlacement.BottomLeft:
                    // The thickness is taken away as well, because the point is the arrow's left
                    // edge while the offset is measured from the right.
                    return new Point(rect.Width - arrow.Thickness - arrow.OffsetNearTheCorner,
                        -1 * (arrow.VisibleLength));

                case SpeechBubblePlacement.TopRight:
                    return new Point(arrow.OffsetNearTheCorner,
                        rect.Bottom);

                case SpeechBubblePlacement.TopMiddle:
                    return new Point(rect.Width / 2 - arrow.Thickness / 2, rect.Bottom);

                case SpeechBubblePlacement.TopLeft:
                    return new Point(rect.Width - arrow.Thickness - arrow.OffsetNearTheCorner,
                        rect.Bottom);

                case SpeechBubblePlacement.RightBottom:
                    return new Point(-1 * (arrow.VisibleLength),
                        arrow.OffsetNearTheCorner);

                case SpeechBubblePlacement.RightMiddle:
                    return new Point(-1 * (arrow.VisibleLength),
                        rect.Height / 2 - arrow.Thickness / 2);

                case SpeechBubblePlacement.RightTop:
                    return new Point(-1 * (arrow.VisibleLength),
                        rect.Height - arrow.Thickness - arrow.OffsetNearTheCorner);

                case SpeechBubblePlacement.LeftBottom:
                    return new Point(rect.Width,
                        arrow.OffsetNearTheCorner);

                case SpeechBubblePlacement.LeftMiddle:
                    return new Point(rect.Width,
                        rect.Height / 2 - arrow.Thickness / 2);

                case SpeechBubblePlacement.LeftTop:
                    return new Point(rect.Width,
                        rect.Height - arrow.Thickness - arrow.OffsetNearTheCorner);

                // Any placement not listed above throws, carrying the placement's name.
                default:
                    throw new ArgumentException(placement.ToString());
            }
        }

        /// <summary>
        /// All arrows are horizontal boxes with pointy edges. To correctly rotate them we need to know to which side they should
        /// smoothly transform. This function sets correct rotation angle to an arrow based on its location.
        /// </summary>
        internal static int GetRotationAngle(SpeechBubblePlacement bubblePlacement)
        {
            switch (bubblePlacement)
            {
                case SpeechBubblePlacement.BottomRightCorner:
                    return -45;
                case SpeechBubblePlacement.BottomLeftCorner:
                    return 45;
                case SpeechBubblePlacement.TopLeftCorner:
                    return 135;
                case SpeechBubblePlacement.TopRightCorner:
                    return 225;
                case SpeechBubblePlacement.BottomRight:
                case SpeechBubblePlacement.BottomMiddle:
                case SpeechBubblePlacement.BottomLeft:
                    return 0;

                case SpeechBubblePlacement.LeftBottom:
                case SpeechBubblePlacement.LeftMiddle:
                case SpeechBubblePlacement.LeftTop:
                    return 90;

                case SpeechBubblePlacement.TopLeft:
                case SpeechBubblePlacement.TopMiddle:
                case SpeechBubblePlacement.TopRight:
                    return 180;

                case SpeechBubblePlacement.RightTop:
                case SpeechBubblePlacement.RightMiddle:
                case SpeechBubblePlacement.RightBottom:
                    return 270;

                default:
                    throw new ArgumentException(bubblePlacement.ToString());
            }
        }
    }
}
