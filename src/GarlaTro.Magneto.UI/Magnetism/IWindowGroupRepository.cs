namespace GarlaTro.Magneto.UI.Magnetism
{
    using System;
    using System.Windows;

    /// <summary>
    /// The window groups of all processes, by window.
    /// </summary>
    internal interface IWindowGroupRepository
    {
        void Register(IntPtr windowHandle);

        void Register(IntPtr windowHandle, Guid groupId);

        void Unregister(IntPtr windowHandle);

        void Ungroup(IntPtr windowHandle);

        void Refresh();

        void BringToFront(IntPtr windowHandle);

        void EnableResize(IntPtr windowHandle);

        void DisableResize(IntPtr windowHandle);

        void Minimize(IntPtr windowHandle);

        void Restore(IntPtr windowHandle);

        MoveWindowResult Move(IntPtr windowHandle, Point point);

        void Regroup(IntPtr windowHandle);

        void Group(IntPtr windowHandle);
    }
}
