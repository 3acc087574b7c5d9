/*
 * Exposes the static WPF Mouse class through the IMouseWrapper interface so callers can depend on
 * an instance; every member forwards directly to the matching Mouse member and keeps no state of
 * its own.
 */
using System.Windows;
using System.Windows.Input;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.UI.Windows
{
    public class WpfMouseWrapper : IMouseWrapper
    {
        public IInputElement DirectlyOver => Mouse.DirectlyOver;

        public IInputElement Captured => Mouse.Captured;

        public Cursor OverrideCursor
        {
            get => Mouse.OverrideCursor;
            set => Mouse.OverrideCursor = value;
        }

        public MouseButtonState LeftButton => Mouse.LeftButton;

        public MouseButtonState RightButton => Mouse.RightButton;

        public MouseButtonState MiddleButton => Mouse.MiddleButton;

        public MouseButtonState XButton1 => Mouse.XButton1;

        public MouseButtonState XButton2 => Mouse.XButton2;

        /// <summary>
        /// True only while the primary mouse device has an active presentation source, that is,
        /// while it is reporting input to WPF content.
        /// </summary>
        public bool IsActive => Mouse.PrimaryDevice.ActiveSource != null;

        public bool Capture(IInputElement element) => Mouse.Capture(element);

        public bool Capture(IInputElement element, CaptureMode captureMode) => Mouse.Capture(element, captureMode);

        public int GetIntermediatePoints(IInputElement relativeTo, Point[] points) => Mouse.GetIntermediatePoints(relativeTo, points);

        public bool SetCursor(Cursor cursor) => Mouse.SetCursor(cursor);

        public Point GetPosition(IInputElement relativeTo) => Mouse.GetPosition(relativeTo);

        public void Synchronize() => Mouse.Synchronize();

        public void UpdateCursor() => Mouse.UpdateCursor();
    }
}
