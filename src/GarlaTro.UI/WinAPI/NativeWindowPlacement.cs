namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// Native layout of window placement in device pixels; field order matches the native structure
    /// and must be kept.
    /// </summary>
    internal struct NativeWindowPlacement
    {
        /// <summary>
        /// Length must hold the marshalled size of this structure before native use; nothing in
        /// this struct sets it.
        /// </summary>
        private int _length;
        public int Length { get { return _length; } set { _length = value; } }
        private WindowPlacementFlags _flags;
        public WindowPlacementFlags Flags { get { return _flags; } set { _flags = value; } }
        private WindowShowOption _showCmd;
        public WindowShowOption ShowCmd { get { return _showCmd; } set { _showCmd = value; } }
        private POINT _minPosition;
        /// <summary>
        /// Coordinates of the upper-left corner of the window when it is minimized
        /// </summary>
        public POINT MinPosition { get { return _minPosition; } set { _minPosition = value; } }
        private POINT _maxPosition;
        /// <summary>
        /// Coordinates of the upper-left corner of the window when it is maximized.
        /// </summary>
        public POINT MaxPosition { get { return _maxPosition; } set { _maxPosition = value; } }
        /// <summary>
        /// Coordinates of a window's restored window
        /// </summary>
        private RECT _normalPosition;
        /// <summary>
        /// Restored-window rectangle in pixels, used when the window is neither minimized nor
        /// maximized.
        /// </summary>
        public RECT NormalPosition { get { return _normalPosition; } set { _normalPosition = value; } }
    }
}
