/*
 * Places a window from a stored WindowDto by setting a show command and a normal-state rectangle
 * on the window's placement. A stored location is kept if both of its corners are on screen and is
 * shifted into the virtual screen otherwise; with no stored location, the window is centered on
 * the screen under the mouse.
 */
using System.Windows;

using BrariVan.Shell.Contracts;

using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.UI.Windows;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal sealed class WorkspaceManagerWindowPositionStrategy : IWorkspaceManagerWindowPositionStrategy
    {
        private readonly IScreenService _screenService;


        public WorkspaceManagerWindowPositionStrategy(IScreenService screenService)
        {
            _screenService = screenService;
        }

        public void SetWindowPosition(IWindow window, WindowDto windowDto)
        {
            LogicalWindowPlacement placement = window.WindowPlacement;

            // A window saved as minimized is shown with Restore rather than Normal.
            placement.ShowCmd = windowDto.WindowState == WindowState.Minimized ? WindowShowOption.Restore : WindowShowOption.Normal;

            Point position;
            if (windowDto.Location.HasValue)
            {
                var windowRect = new Rect(windowDto.Location.Value, windowDto.Size);

                // Each corner is checked on its own, so a window that spans two screens is kept as
                // long as each corner falls on some screen.
                if (_screenService.IsPointVisibleOnAnyScreen(windowRect.TopLeft) && _screenService.IsPointVisibleOnAnyScreen(windowRect.BottomRight))
                {
                    position = windowDto.Location.Value;
                }
                else
                {
                    position = CorrectTopLeftPosition(_screenService.GetVirtualScreenBounds(), windowRect);
                }
            }
            else
            {
                position = GetCenterScreenPositionFromMouse(windowDto);
            }

            placement.NormalPosition = new Rect(position, windowDto.Size);

            // Assigning the placement back applies the edited show command and position to the
            // window.
            window.WindowPlacement = placement;
        }

        private Point GetCenterScreenPositionFromMouse(WindowDto windowDto)
        {
            Rect workingArea = _screenService.GetScreenWorkingAreaFromMousePosition();

            // Centers within the working area. For example, a 1920x1080 area at 0,0 with an
            // 800x600 window gives left 560 and top 240.
            double top = workingArea.Top + (workingArea.Height - windowDto.Size.Height) / 2;
            double left = workingArea.Left + (workingArea.Width - windowDto.Size.Width) / 2;
            // A window larger than the area gets a negative offset (a width of 2000 gives left
            // -40), so it is pinned to the area's edge instead.
            if (top < workingArea.Top)
            {
                top = workingArea.Top;
            }
            if (left < workingArea.Left)
            {
                left = workingArea.Left;
            }

            return new Point(left, top);
        }

        /// <summary>
        /// Moves the rectangle without resizing it. It first shifts left or up past the right or
        /// bottom edge; for example, left 1500 and width 600 on an area ending at 1920 moves to
        /// 1320. It then shifts right or down if the window starts outside the area, and doing
        /// these last keeps the top-left corner visible when the window is bigger than the area.
        /// </summary>
        private static Point CorrectTopLeftPosition(Rect screenArea, Rect windowRect)
        {
            if (windowRect.Right > screenArea.Right)
            {
                windowRect.Offset(screenArea.Right - windowRect.Right, 0);
            }
            if (windowRect.Bottom > screenArea.Bottom)
            {
                windowRect.Offset(0, screenArea.Bottom - windowRect.Bottom);
            }

            if (windowRect.Top < screenArea.Top)
            {
                windowRect.Offset(0, screenArea.Top - windowRect.Top);
            }

            if (windowRect.Left < screenArea.Left)
            {
                windowRect.Offset(screenArea.Left - windowRect.Left, 0);
            }
            return windowRect.TopLeft;
        }
    }
}
