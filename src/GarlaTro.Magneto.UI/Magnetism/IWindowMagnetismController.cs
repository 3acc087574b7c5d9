namespace GarlaTro.Magneto.UI.Magnetism
{
    using System;
    using System.Drawing;

    /// <summary>
    /// What a window tells its group as it is moved, sized, activated, grouped and destroyed.
    /// </summary>
    internal interface IWindowMagnetismController
    {
        void OnBeginMove();

        void OnEndMove();

        void OnMinimized();

        void OnMaximized();

        void OnResized(Size size);

        /// <summary>
        /// May change the new position; true when it did.
        /// </summary>
        bool OnPositionChanging(ref WindowPos windowPosition);

        void OnPositionChanged();

        void OnActivate();

        void OnDeactivate();

        void OnDestroyed();

        void OnEnableResize();

        void OnDisableResize();

        void OnGrouped(Guid groupId);

        void OnUngrouped();
    }
}
