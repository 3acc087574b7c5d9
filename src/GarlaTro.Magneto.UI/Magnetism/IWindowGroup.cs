namespace GarlaTro.Magneto.UI.Magnetism
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Windows snapped together that move, resize, minimize and restore as one.
    /// </summary>
    internal interface IWindowGroup
    {
        Guid Id { get; }

        IEnumerable<IntPtr> Handles { get; }

        IEnumerable<Rect> GetRectangles();

        void Refresh();

        void EnableResize();

        void DisableResize();

        void Restore();

        void Minimize();

        Point GetPosition();

        void NotifyIsGroupedChanged();

        void BringToFront();

        void Commit();

        void Move(Vector vector);

        /// <summary>
        /// The group as seen from the window the user is dragging.
        /// </summary>
        IWindowGroup GetActivePosition(IntPtr windowHandle);
    }
}
