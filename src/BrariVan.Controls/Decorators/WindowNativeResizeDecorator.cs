/*
 * Hands window resizing to the system. A left-button press over one of the eight resize thumbs
 * sends a size system command for that thumb's direction to the window handle, and the matching
 * sizing cursor is shown while the send runs. The base class's drag handlers are overridden with
 * empty bodies, so the thumbs' own drag deltas change nothing. Handlers are attached in
 * OnDecoratorLoaded and detached in OnDecoratorUnloaded, and the thumb-to-direction map is built
 * on first use.
 */
namespace BrariVan.Controls.Decorators
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    using GarlaTro.UI.WinAPI;

    public class WindowNativeResizeDecorator : WindowResizeDecorator
    {
        /// <summary>
        /// Base system-command code for sizing; the direction value is added to it to form the
        /// command parameter.
        /// </summary>
        private const int SysCommandSize = 0xF000;

        /// <summary>
        /// Diagonal directions share cursors: bottom-left and top-right use the NE-SW arrow, and
        /// top-left and bottom-right use the NW-SE arrow.
        /// </summary>
        private static readonly Dictionary<SysCommandSizeDirection, Cursor> DirectionToCursor = new Dictionary<SysCommandSizeDirection, Cursor>
        {
            { SysCommandSizeDirection.BottomLeft, Cursors.SizeNESW },
            { SysCommandSizeDirection.Bottom, Cursors.SizeNS },
            { SysCommandSizeDirection.BottomRight, Cursors.SizeNWSE },
            { SysCommandSizeDirection.Right, Cursors.SizeWE },
            { SysCommandSizeDirection.TopRight, Cursors.SizeNESW },
            { SysCommandSizeDirection.Top, Cursors.SizeNS },
            { SysCommandSizeDirection.TopLeft, Cursors.SizeNWSE },
            { SysCommandSizeDirection.Left, Cursors.SizeWE }
        };

        /// <summary>
        /// Lazy, so the thumb properties are read on the first mouse press rather than in the
        /// constructor.
        /// </summary>
        private readonly Lazy<Dictionary<Thumb, SysCommandSizeDirection>> _thumbToDirection;

        public WindowNativeResizeDecorator()
            : base()
        {
            this._thumbToDirection = new Lazy<Dictionary<Thumb, SysCommandSizeDirection>>(this.InitDirections);
        }

        protected override void OnDecoratorLoaded(object sender, RoutedEventArgs e)
        {
            base.OnDecoratorLoaded(sender, e);

            foreach (WindowResizeThumb thumb in this.AllThumbs)
            {
                thumb.UseDragOverride = true;
                thumb.MouseLeftButtonDown += this.ThumbOnMouseLeftButtonDown;
            }
        }

        protected override void OnDecoratorUnloaded(object sender, RoutedEventArgs e)
        {
            foreach (WindowResizeThumb thumb in this.AllThumbs)
            {
                thumb.MouseLeftButtonDown -= this.ThumbOnMouseLeftButtonDown;
            }

            base.OnDecoratorUnloaded(sender, e);
        }

        private void ThumbOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            Thumb thumb = sender as Thumb;

            // A press whose sender is not a Thumb, or is a thumb missing from the map, is ignored.
            if (thumb != null && this._thumbToDirection.Value.TryGetValue(thumb, out SysCommandSizeDirection direction))
            {
                // The previous override, possibly null, is saved and restored in finally, so the
                // sizing cursor lasts only while SendMessage runs and is removed even if the send
                // throws.
                Cursor originalCursor = Mouse.OverrideCursor;

                try
                {
                    Mouse.OverrideCursor = DirectionToCursor[direction];

                    // The command parameter is SysCommandSize plus the direction's enum value, and
                    // the last parameter is zero.
                    WinApi.Default.SendMessage(this.WindowHandle, WindowsMessage.SysCommand, (IntPtr)(SysCommandSize + (int)direction), IntPtr.Zero);
                }
                finally
                {
                    Mouse.OverrideCursor = originalCursor;
                }
            }
        }

        #region WindowResizeDecorator overrides

        /// <summary>
        /// These overrides are empty, so the base class's drag-based resizing does nothing and the
        /// size change comes only from the system command.
        /// </summary>
        protected override void OnResizeDragEnter(object sender, DragStartedEventArgs e)
        {
        }

        protected override void OnResizeDragLeave(object sender, DragCompletedEventArgs e)
        {
        }

        protected override void OnLeftThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        protected override void OnBottomThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        protected override void OnTopThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        protected override void OnBottomRightThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        protected override void OnBottomLeftThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        protected override void OnTopRightThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        protected override void OnTopLeftThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        protected override void OnRightThumbOnDragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Maps each thumb property to its direction. A null or repeated thumb would make this
        /// initializer throw on first use, when the Lazy value is created.
        /// </summary>
        private Dictionary<Thumb, SysCommandSizeDirection> InitDirections()
        {
            return new Dictionary<Thumb, SysCommandSizeDirection>
            {
                { this.BottomLeftThumb, SysCommandSizeDirection.BottomLeft },
                { this.BottomThumb, SysCommandSizeDirection.Bottom },
                { this.BottomRightThumb, SysCommandSizeDirection.BottomRight },
                { this.RightThumb, SysCommandSizeDirection.Right },
                { this.TopRightThumb, SysCommandSizeDirection.TopRight },
                { this.TopThumb, SysCommandSizeDirection.Top },
                { this.TopLeftThumb, SysCommandSizeDirection.TopLeft },
                { this.LeftThumb, SysCommandSizeDirection.Left }
            };
        }
    }
}
