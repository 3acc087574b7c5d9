/*
 * Mirrors the members of WPF's static Mouse class as an instance interface, so that mouse buttons,
 * position, capture and cursor can be reached through an injected object.
 */
using System.Windows;
using System.Windows.Input;
using Cursor = System.Windows.Input.Cursor;

namespace GarlaTro.UI.Contracts.Windows
{
    public interface IMouseWrapper
    {
        IInputElement DirectlyOver { get; }
        IInputElement Captured { get; }
        Cursor OverrideCursor { get; set; }
        MouseButtonState LeftButton { get; }
        MouseButtonState RightButton { get; }
        MouseButtonState MiddleButton { get; }
        MouseButtonState XButton1 { get; }
        MouseButtonState XButton2 { get; }
        bool IsActive { get; }

        bool Capture(IInputElement element);

        /// <summary>
        /// This overload takes a CaptureMode, which can capture the element's whole subtree instead
        /// of only the element.
        /// </summary>
        bool Capture(IInputElement element, CaptureMode captureMode);
        int GetIntermediatePoints(IInputElement relativeTo, Point[] points);
        bool SetCursor(Cursor cursor);
        Point GetPosition(IInputElement relativeTo);
        void Synchronize();
        void UpdateCursor();
    }
}
