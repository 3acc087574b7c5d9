/*
 * Works out where a popup bubble's top-left corner goes for each of 16 placements around a target.
 * Positions are relative to the target's top-left, with y growing downward. Each placement joins
 * one X rule and one Y rule. "OnTarget…Side" rules push the popup past a target edge by the
 * arrow's visible length, or by its diagonal size at corners. "Center" rules centre the popup on
 * the target. "Shifted" rules slide it so the arrow, set in from a popup corner, lands on the
 * target's middle. The ArrowDrawing sizes give the gap and the arrow offsets.
 */
using System.Collections.Generic;
using System.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble
{
  internal static class AllSpeechBubbleLocations
  {
    /// <summary>
    /// Yields all 16 placements lazily, in a fixed clockwise order round the target, starting at
    /// the right side's lower half and ending at RightMiddle. Each one is computed only when
    /// enumerated.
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
    /// In each side placement the popup sits beyond the left or right edge, and a Shifted or Center
    /// value sets its height. In LeftTop the popup rises above the target middle, with the arrow
    /// near its bottom corner.
    /// </summary>
    private static SpeechBubbleLocation LeftTop(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = OnTargetLeftSide(popup, target, arrow, isCorner: false),
        Y = ShiftedUp(popup, target, arrow)
      };
      return Get(SpeechBubblePlacement.LeftTop, location);
    }

    private static SpeechBubbleLocation LeftMiddle(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = OnTargetLeftSide(popup, target, arrow, isCorner: false),
        Y = CenterY(popup, target, arrow)
      };
      return Get(SpeechBubblePlacement.LeftMiddle, location);
    }

    private static SpeechBubbleLocation LeftBottom(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = OnTargetLeftSide(popup, target, arrow, isCorner: false),
        Y = ShiftedBottom(popup, target, arrow)
      };
      return Get(SpeechBubblePlacement.LeftBottom, location);
    }

    /// <summary>
    /// Corner placements use the diagonal arrow's visible width for X and visible height for Y, so
    /// the popup sits diagonally off that corner of the target.
    /// </summary>
    private static SpeechBubbleLocation BottomLeftCorner(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = OnTargetLeftSide(popup, target, arrow, isCorner: true),
        Y = OnTargetBottomSide(popup, target, arrow, isCorner: true)
      };
      return Get(SpeechBubblePlacement.BottomLeftCorner, location);
    }

    private static SpeechBubbleLocation BottomLeft(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = ShiftedLeft(popup, target, arrow),
        Y = OnTargetBottomSide(popup, target, arrow, isCorner: false)
      };
      return Get(SpeechBubblePlacement.BottomLeft, location);
    }

    private static SpeechBubbleLocation BottomMiddle(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = CenterX(popup, target, arrow),
        Y = OnTargetBottomSide(popup, target, arrow, isCorner: false)
      };
      return Get(SpeechBubblePlacement.BottomMiddle, location);
    }

    private static SpeechBubbleLocation BottomRight(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = ShiftedRight(popup, target, arrow),
        Y = OnTargetBottomSide(popup, target, arrow, isCorner: false)
      };
      return Get(SpeechBubblePlacement.BottomRight, location);
    }

    private static SpeechBubbleLocation GetBottomRightCorner(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = OnTargetRightSide(popup, target, arrow, isCorner: true),
        Y = OnTargetBottomSide(popup, target, arrow, isCorner: true)
      };
      return Get(SpeechBubblePlacement.BottomRightCorner, location);
    }

    private static SpeechBubbleLocation RightBottom(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = OnTargetRightSide(popup, target, arrow, isCorner: false),
        Y = ShiftedBottom(popup, target, arrow)
      };
      return Get(SpeechBubblePlacement.RightBottom, location);
    }

    private static SpeechBubbleLocation RightMiddle(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = OnTargetRightSide(popup, target, arrow, isCorner: false),
        Y = CenterY(popup, target, arrow)
      };
      return Get(SpeechBubblePlacement.RightMiddle, location);
    }

    private static SpeechBubbleLocation RightTop(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = OnTargetRightSide(popup, target, arrow, isCorner: false),
        Y = ShiftedUp(popup, target, arrow)
      };
      return Get(SpeechBubblePlacement.RightTop, location);
    }

    private static SpeechBubbleLocation TopRightCorner(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = OnTargetRightSide(popup, target, arrow, isCorner: true),
        Y = OnTargetTopSide(popup, target, arrow, isCorner: true)
      };
      return Get(SpeechBubblePlacement.TopRightCorner, location);
    }

    private static SpeechBubbleLocation TopRight(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = ShiftedRight(popup, target, arrow),
        Y = OnTargetTopSide(popup, target, arrow, isCorner: false)
      };
      return Get(SpeechBubblePlacement.TopRight, location);
    }

    private static SpeechBubbleLocation TopMiddle(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = CenterX(popup, target, arrow),
        Y = OnTargetTopSide(popup, target, arrow, isCorner: false)
      };
      return Get(SpeechBubblePlacement.TopMiddle, location);
    }

    private static SpeechBubbleLocation TopLeft(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = ShiftedLeft(popup, target, arrow),
        Y = OnTargetTopSide(popup, target, arrow, isCorner: false)
      };
      return Get(SpeechBubblePlacement.TopLeft, location);
    }

    private static SpeechBubbleLocation TopLeftCorner(Size popup, Size target, ArrowDrawing arrow)
    {
      var location = new Point
      {
        X = OnTargetLeftSide(popup, target, arrow, isCorner: true),
        Y = OnTargetTopSide(popup, target, arrow, isCorner: true)
      };
      return Get(SpeechBubblePlacement.TopLeftCorner, location);
    }

    /// <summary>
    /// Pairs a placement with its computed offset; no check is made that the popup fits anywhere.
    /// </summary>
    private static SpeechBubbleLocation Get(SpeechBubblePlacement placement, Point location)
    {
      return new SpeechBubbleLocation { Placement = placement, Coordinate = location };
    }

    /// <summary>
    /// Centres the popup on the target horizontally. Example: target width 100 and popup width 200
    /// give -50, so the popup overhangs 50 on each side.
    /// </summary>
    private static double CenterX(Size popup, Size target, ArrowDrawing arrow)
    {
      return (target.Width / 2) - (popup.Width / 2);
    }

    private static double CenterY(Size popup, Size target, ArrowDrawing arrow)
    {
      return (target.Height / 2) - (popup.Height / 2);
    }

    /// <summary>
    /// Puts the popup's left edge left of the target centre by half the arrow thickness plus the
    /// corner offset. Example: target width 100, thickness 10, offset 6 gives 50 - 5 - 6 = 39. The
    /// arrow then spans 45 to 55, centred on 50, and the popup extends to the right.
    /// </summary>
    private static double ShiftedRight(Size popup, Size target, ArrowDrawing arrow)
    {
      return (target.Width / 2) - (arrow.Thickness / 2) - arrow.OffsetNearTheCorner;
    }

    /// <summary>
    /// Mirrors ShiftedRight so the popup extends to the left. Example: target width 100, popup
    /// width 200, thickness 10, offset 6 gives 50 + 5 + 6 - 200 = -139. The right edge sits at 61,
    /// and the arrow again spans 45 to 55.
    /// </summary>
    private static double ShiftedLeft(Size popup, Size target, ArrowDrawing arrow)
    {
      return (target.Width / 2) + (arrow.Thickness / 2) + arrow.OffsetNearTheCorner - popup.Width;
    }

    private static double ShiftedUp(Size popup, Size target, ArrowDrawing arrow)
    {
      // The vertical form of ShiftedLeft: the popup's bottom lies past the target middle, so the
      // popup rises above it with the arrow near its lower corner.
      return (target.Height / 2) + (arrow.Thickness / 2) + arrow.OffsetNearTheCorner - popup.Height;
    }

    private static double ShiftedBottom(Size popup, Size target, ArrowDrawing arrow)
    {
      // The vertical form of ShiftedRight: the popup's top lies just above the target middle, so
      // the popup hangs below it.
      return (target.Height / 2) - (arrow.Thickness / 2) - arrow.OffsetNearTheCorner;
    }

    /// <summary>
    /// Negative, because the whole popup plus the arrow gap lies left of the target. Example: popup
    /// width 200 and visible length 8 give -208.
    /// </summary>
    private static double OnTargetLeftSide(Size popup, Size target, ArrowDrawing arrow, bool isCorner)
    {
      var arrowVisibleWidth = isCorner ? arrow.DiagonalArrowVisibleWidth : arrow.VisibleLength;
      return -(popup.Width + arrowVisibleWidth);
    }

    /// <summary>
    /// Starts after the target's right edge plus the arrow gap; the popup width is not needed.
    /// </summary>
    private static double OnTargetRightSide(Size popup, Size target, ArrowDrawing arrow, bool isCorner)
    {
      var arrowVisibleWidth = isCorner ? arrow.DiagonalArrowVisibleWidth : arrow.VisibleLength;
      return target.Width + arrowVisibleWidth;
    }

    /// <summary>
    /// The diagonal height is used for corners, because the vertical gap of a diagonal arrow is not
    /// its horizontal gap.
    /// </summary>
    private static double OnTargetTopSide(Size popup, Size target, ArrowDrawing arrow, bool isCorner)
    {
      var arrowVisibleWidth = isCorner ? arrow.DiagonalArrowVisibleHeight : arrow.VisibleLength;
      return -(popup.Height + arrowVisibleWidth);
    }

    private static double OnTargetBottomSide(Size popup, Size target, ArrowDrawing arrow, bool isCorner)
    {
      var arrowVisibleWidth = isCorner ? arrow.DiagonalArrowVisibleHeight : arrow.VisibleLength;
      return target.Height + arrowVisibleWidth;
    }
  }
}
