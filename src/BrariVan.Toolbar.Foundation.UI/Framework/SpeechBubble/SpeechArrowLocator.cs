/*
 * Computes where the speech bubble's arrow sits and how far it is turned for each placement, both
 * relative to the top-left of the content rectangle. GetLocation can return a point that is
 * negative or past the content's width or height, which means the arrow hangs outside the content
 * on that side, and GetRotationAngle gives the matching angle in degrees; SpeechBubble uses the
 * two together when it lays out its canvas.
 */
using System;
using System.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble
{
	internal static class SpeechArrowLocator
	{
		/// <summary>
		/// Bottom placements put the arrow above the content (Y is minus the visible length), Top
		/// placements below it, Right placements to its left and Left placements to its right.
		/// Middle centres the arrow along that side, e.g. width 200 and thickness 10 give X = 100 -
		/// 5 = 95, and the other two slide it OffsetNearTheCorner in from one end or the other.
		/// </summary>
		internal static Point GetLocation(SpeechBubblePlacement placement, ArrowDrawing arrow, Size contentSize)
		{
			Rect contentRect = new Rect(contentSize);
			switch (placement)
			{
				case SpeechBubblePlacement.BottomRightCorner:
					return new Point(-arrow.DiagonalArrowVisibleWidth, -arrow.DiagonalArrowVisibleHeight);
				case SpeechBubblePlacement.BottomLeftCorner:
					return new Point(contentRect.Width, -arrow.DiagonalArrowVisibleHeight);
				case SpeechBubblePlacement.TopLeftCorner:
					return contentRect.BottomRight;
				case SpeechBubblePlacement.TopRightCorner:
					return new Point(-arrow.DiagonalArrowVisibleWidth, contentRect.Bottom);
				case SpeechBubblePlacement.BottomRight:
					return new Point(arrow.OffsetNearTheCorner, -arrow.VisibleLength);
				case SpeechBubblePlacement.BottomMiddle:
					return new Point(contentRect.Width / 2 - arrow.Thickness / 2, -arrow.VisibleLength);
				case SpeechBubblePlacement.BottomLeft:
					return new Point(contentRect.Width - arrow.Thickness - arrow.OffsetNearTheCorner, -arrow.VisibleLength);
				case SpeechBubblePlacement.TopRight:
					return new Point(arrow.OffsetNearTheCorner, contentRect.Bottom);
				case SpeechBubblePlacement.TopMiddle:
					return new Point(contentRect.Width / 2 - arrow.Thickness / 2, contentRect.Bottom);
				case SpeechBubblePlacement.TopLeft:
					return new Point(contentRect.Width - arrow.Thickness - arrow.OffsetNearTheCorner, contentRect.Bottom);
				case SpeechBubblePlacement.RightBottom:
					return new Point(-arrow.VisibleLength, arrow.OffsetNearTheCorner);
				case SpeechBubblePlacement.RightMiddle:
					return new Point(-arrow.VisibleLength, contentRect.Height / 2 - arrow.Thickness / 2);
				case SpeechBubblePlacement.RightTop:
					return new Point(-arrow.VisibleLength, contentRect.Height - arrow.Thickness - arrow.OffsetNearTheCorner);
				case SpeechBubblePlacement.LeftBottom:
					return new Point(contentRect.Width, arrow.OffsetNearTheCorner);
				case SpeechBubblePlacement.LeftMiddle:
					return new Point(contentRect.Width, contentRect.Height / 2 - arrow.Thickness / 2);
				case SpeechBubblePlacement.LeftTop:
					return new Point(contentRect.Width, contentRect.Height - arrow.Thickness - arrow.OffsetNearTheCorner);
				// Any placement not listed above throws.
				default:
					throw new ArgumentException(placement.ToString());
			}
		}

		/// <summary>
		/// Straight arrows turn in right-angle steps by the side they sit on (Bottom 0, Left 90,
		/// Top 180, Right 270), while corner arrows turn by odd multiples of 45 degrees.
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
