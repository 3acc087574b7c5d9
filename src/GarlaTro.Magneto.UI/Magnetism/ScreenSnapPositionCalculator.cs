/*
 * Adds screen edges as snap targets on top of another position calculator. For each monitor, and
 * for the whole virtual screen, it builds a frame of four rectangles lying just outside that area.
 * Snapping against such a frame pulls a window flush with the area's inner edges. The frames are
 * rebuilt whenever the screen service raises Changed, and IsAdjusted is delegated unchanged.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using System;
using System.Collections.Generic;
using System.Windows;

namespace GarlaTro.Magneto.UI.Magnetism
{
    internal sealed class ScreenSnapPositionCalculator : IPositionCalculator
    {
        private readonly IScreenService _screen;
        private readonly IPositionCalculator _calculator;
        /// <summary>
        /// The whole array is replaced when the screens change; volatile makes TrySnap on another
        /// thread see the newly assigned array.
        /// </summary>
        private volatile RectangleGroup[] _screenGroups;


        public ScreenSnapPositionCalculator(IScreenService screen, IPositionCalculator calculator)
        {
            Guard.ArgumentIsNotNull(screen, "screen");
            Guard.ArgumentIsNotNull(calculator, "calculator");

            _screen = screen;
            _calculator = calculator;
            _screenGroups = CreateScreenGroups(_screen);

            _screen.Changed += OnScreenChanged;
        }


        public Boolean IsAdjusted(RectangleGroup source, RectangleGroup target)
        {
            return _calculator.IsAdjusted(source, target);
        }


        public Boolean TrySnap(RectangleGroup source, IEnumerable<RectangleGroup> targets, ref Vector vector)
        {
            // The non-short-circuit | runs both snaps even when the first one succeeds. The screen
            // pass sees the vector as already adjusted by the window targets, and the result is
            // true if either pass snapped.
            return (_calculator.TrySnap(source, targets, ref vector)) |
                   (_calculator.TrySnap(source, _screenGroups, ref vector));
        }


        private static RectangleGroup CreateGroup(Rect rect, Rect virtualScreen)
        {
            // Bands sized by the virtual screen sit above, left of, right of and below rect, each
            // touching one edge of it. For example, if rect and the virtual screen are both 0,0
            // 1920x1080, the top band starts at (-1920,-1080), is 5760x1080, and ends at y = 0.
            return new RectangleGroup(
                new Rect(new Point(rect.Left - virtualScreen.Width, rect.Top - virtualScreen.Height),
                         new Size(rect.Width + 2 * virtualScreen.Width, virtualScreen.Height)),
                new Rect(new Point(rect.Left - virtualScreen.Width, rect.Top - virtualScreen.Height),
                         new Size(virtualScreen.Width, rect.Height + 2 * virtualScreen.Height)),
                new Rect(new Point(rect.Right, rect.Top - virtualScreen.Height),
                         new Size(virtualScreen.Width, rect.Height + 2 * virtualScreen.Height)),
                new Rect(new Point(rect.Left - virtualScreen.Width, rect.Bottom),
                         new Size(rect.Width + 2 * virtualScreen.Width, virtualScreen.Height)));
        }


        private static RectangleGroup[] CreateScreenGroups(IScreenService service)
        {
            var virtualScreen = service.GetVirtualScreenBounds();
            var screens = service.GetScreens();

            var groups = new RectangleGroup[screens.Length + 1];
            for (Int32 i = 0; i < screens.Length; i++)
            {
                groups[i] = CreateGroup(screens[i], virtualScreen);
            }

            // The last slot frames the whole virtual screen, so the array always holds
            // screens.Length + 1 groups.
            groups[screens.Length] = CreateGroup(virtualScreen, virtualScreen);

            return groups;
        }

        #region Event handlers

        private void OnScreenChanged(Object sender, EventArgs e)
        {
            _screenGroups = CreateScreenGroups(_screen);
        }

        #endregion
    }
}
