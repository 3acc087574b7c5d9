/*
 * Mutable value holding a window placement with WPF Point and Rect positions. DpiDependWindowsApi
 * fills it with ConvertToDpi results when reading, and reuses it to carry ConvertFromDpi results
 * to the wrapped api when writing.
 */
namespace GarlaTro.UI.WinAPI
{
    using System.Windows;
    public struct LogicalWindowPlacement
    {
        private WindowPlacementFlags _flags;
        public WindowPlacementFlags Flags { get { return _flags; } set { _flags = value; } }
        private WindowShowOption _showCmd;
        public WindowShowOption ShowCmd { get { return _showCmd; } set { _showCmd = value; } }


        private Point _minPosition;
        public Point MinPosition { get { return _minPosition; } set { _minPosition = value; } }
        private Point _maxPosition;
        public Point MaxPosition { get { return _maxPosition; } set { _maxPosition = value; } }
        private Rect _normalPosition;
        public Rect NormalPosition { get { return _normalPosition; } set { _normalPosition = value; } }
    }
}
