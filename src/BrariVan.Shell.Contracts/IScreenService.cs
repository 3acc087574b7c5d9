/*
 * Screen geometry queries: virtual-screen bounds and size, working areas found by point, window
 * handle or mouse position, a visibility check for a point and a position-correction helper.
 * Changed signals a change to the screens.
 */
namespace BrariVan.Shell.Contracts {
  using System;
  using System.Windows;

  public interface IScreenService {
    event EventHandler Changed;

    Rect GetVirtualScreenBounds();

    Size GetVirtualScreenSize();

    Rect GetPrimaryScreenWorkingArea();

    Rect GetScreenWorkingAreaFromPoint(Point point);

    Rect GetScreenWorkingAreaFromWindow(IntPtr windowHandle);

    Rect GetScreenWorkingAreaFromMousePosition();

    bool IsPointVisibleOnAnyScreen(Point point);

    bool TryCorrectPosition(Rect rect, out Vector correction);

    Rect[] GetScreens();
  }
}
