/*
 * Computes where the horizontal viewport should sit after the content width changes. Near the left
 * edge the position is kept, near the right edge it is pinned to the new right end, and otherwise
 * the position is scaled so the viewport centre keeps its relative spot.
 */
using System;

namespace BrariVan.Controls.ScrollViewer
{
    public class ScrollViewerLayoutStrategy : IScrollViewerLayoutStrategy
    {
        public const double MarginStrategy = 10;
        private const double Epsilon = 0.000001;

        public double GetViewportXPosition(double oldContentWidth, double newContentWidth, double viewportWidth, double viewportXPosition)
        {
            if (viewportXPosition < MarginStrategy)
            {
                return GetViewportXPositionLeftStrategy(viewportXPosition);
            }
            
            // The left test runs first, so it wins when both tests match. For example, with old
            // width 1000, viewport 200 and x 795, x is past 790, so the result is new width minus
            // viewport.
            if(viewportXPosition > oldContentWidth - viewportWidth - MarginStrategy)
            {
                return GetViewportXPositionRightStrategy(newContentWidth, viewportWidth);
            }

            return GetViewportXPositionCenterStrategy(oldContentWidth, newContentWidth, viewportWidth, viewportXPosition);
        }

        internal static bool AreEquals(double x, double y)
        {
            return Math.Abs(x - y) < Epsilon;
        }

        private static double GetViewportXPositionLeftStrategy(double viewportXPosition)
        {
            return viewportXPosition;
        }

        private static double GetViewportXPositionRightStrategy(double newContentWidth, double viewportWidth)
        {
            return newContentWidth - viewportWidth;
        }

        private static double GetViewportXPositionCenterStrategy(double oldContentWidth, double newContentWidth, double viewportWidth, double viewportXPosition)
        {
            // A zero old width would divide by zero, so the ratio falls back to 1 and the position
            // stays unchanged.
            var ratioContentDifference = AreEquals(oldContentWidth, 0) ? 1 : newContentWidth / oldContentWidth;
            var viewportWidthDifference = (viewportWidth * ratioContentDifference - viewportWidth) / 2;
            // For example, with old width 1000, new width 2000, viewport 200 and x 400, the ratio
            // is 2, the shift is 100 and the result is 900. The centre moves from 500 to 1000.
            return viewportXPosition * ratioContentDifference + viewportWidthDifference;
        }
    }
}
