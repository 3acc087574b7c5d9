/*
 * Implements IWindow as an in-memory window that holds only a location and a size. Both values sit
 * behind one lock, and setters take a function of the current value, so Left or Width change one
 * coordinate and keep the other within the same lock. LocationChanged and SizeChanged fire only
 * when a value really changes, and Closed fires on Close. Most other members return fixed values,
 * ignore writes or report false, and many events discard their handlers.
 */
using BrariVan.Common;
using System;
using System.Windows;
using System.Windows.Media;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Utility;
using GarlaTro.UI.WinAPI;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.MissionControl.UI.WindowStrategies
{
    internal sealed class PositionStrategyWindowAdapter : IWindow
    {
        /// <summary>
        /// Guards _size and _location so reads and read-modify-write updates from different threads
        /// see consistent values.
        /// </summary>
        private readonly object _sync = new object();
        private Size _size = new Size(0d, 0d);
        private Point _location = new Point(0d, 0d);

        public event EventHandler Closed;
        public event EventHandler LocationChanged;
        public event EventHandler<PropertyChangedEventArgs<Size>> SizeChanged;
        
        /// <summary>
        /// Adding and removing do nothing, so handlers attached to this and the other
        /// empty-accessor events are dropped and never called.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<Size>> MinSizeChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public event EventHandler<PropertyChangedEventArgs<Size>> MaxSizeChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public event EventHandler<PropertyChangedEventArgs<string>> TitleChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public event System.ComponentModel.CancelEventHandler Closing
        {
            add
            {
            }
            remove
            {
            }
        }

        public event EventHandler CanBeClosedChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public event EventHandler Loaded
        {
            add
            {
            }
            remove
            {
            }
        }

        public event EventHandler<PropertyChangedEventArgs<bool>> IsActiveChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public event EventHandler WindowStateChanged
        {
            add
            {
            }
            remove
            {
            }
        }
        public event EventHandler ContentRendered
        {
            add
            {
            }
            remove
            {
            }
        }
        public event EventHandler<PropertyChangedEventArgs<bool>> IsVisibleChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public Point Location
        {
            get { return GetLocation(); }
            // The function ignores the current value and sets the whole point.
            set { SetLocation(_ => value); }
        }

        public double Left
        {
            get
            {
                return GetLocation().X;
            }
            set
            {
                // Keeps the current Y and replaces X; with location (10,20), Left = 50 gives
                // (50,20) and raises LocationChanged, while Left = 10 changes nothing and raises
                // no event.
                SetLocation(size => new Point(value, size.Y));
            }
        }

        public double Top
        {
            get
            {
                return GetLocation().Y;
            }
            set
            {
                SetLocation(size => new Point(size.X, value));
            }
        }

        public double Width
        {
            get
            {
                return GetSize().Width;
            }
            set
            {
                // Keeps the current height; on a 0 by 0 size, Width = 800 gives 800 by 0 and
                // raises SizeChanged with old (0,0) and new (800,0).
                SetSize(size => new Size(value, size.Height));
            }
        }

        public double Height
        {
            get
            {
                return GetSize().Height;
            }
            set
            {
                SetSize(size => new Size(size.Width, value));
            }
        }
        /// <inheritdoc />
        public Rect RestoreBounds
        {
            // Built from the current location and size; no separate restore state is kept.
            get { return new Rect(_location, _size); }
        }
        /// <inheritdoc />
        public double MaxWidth
        {
            get { return double.MaxValue; }
            set { }
        }
        /// <inheritdoc />
        public double MaxHeight
        {
            get { return double.MaxValue; }
            set { }
        }
        /// <inheritdoc />
        public double MinWidth
        {
            get { return 0; }
            set { }
        }
        /// <inheritdoc />
        public double MinHeight
        {
            get { return 0; }
            set { }
        }
        /// <inheritdoc />
        public Visual RootVisual
        {
            get { return null; }
        }
        /// <inheritdoc />
        public WindowState WindowState
        {
            get { return WindowState.Normal; }

            set { }
        }
        /// <inheritdoc />
        public LogicalWindowPlacement WindowPlacement
        {
            get
            {
                // Location, Width and Height are each read under their own lock acquisition, so
                // the rect is not one atomic snapshot.
                return new LogicalWindowPlacement
                {
                    NormalPosition = new Rect(Location, new Size(Width, Height))
                };
            }
            set
            {
                // Width, Height and Location are set one after another, so one assignment can
                // raise up to two SizeChanged events and one LocationChanged.
                Width = value.NormalPosition.Width;
                Height = value.NormalPosition.Height;
                Location = value.NormalPosition.Location;
            }
        }
        /// <inheritdoc />
        public bool ShowActivated { get { return true; } set { } }
        /// <inheritdoc />
        public bool IsVisible { get { return true; } }
        /// <inheritdoc />
        public bool IsLoaded { get { return true; } }
        /// <inheritdoc />
        public bool IsContentRendered { get { return true; } }
        /// <inheritdoc />
        public IntPtr Handle { get { return IntPtr.Zero; } }
        /// <inheritdoc />
        public IntPtr OwnerHandle { get { return IntPtr.Zero; } set { } }
        /// <inheritdoc />
        public string Title { get { return string.Empty; } set { } }
        /// <inheritdoc />
        public bool CanBeClosed { get { return true; } set { } }
        /// <inheritdoc />
        public bool IsActive { get { return false; } set { } }
        /// <inheritdoc />
        public bool IsTopmost { get { return false; } set { } }

        /// <summary>
        /// The explicit interface form runs the same Close and always reports success.
        /// </summary>
        bool ICloseComponentPart.Close()
        {
            Close();

            return true;
        }

        public void Close()
        {
            // Only raises Closed; nothing else is released, and location and size keep their
            // values afterward.
            this.RaiseEvent(Closed, EventArgs.Empty);
        }

        public bool Activate()
        {
            // With no real window to act on, activating, showing, hiding and restoring all return
            // false.
            return false;
        }

        public bool BringToFront()
        {
            return false;
        }

        public bool ShowInactive()
        {
            return false;
        }

        public bool Show()
        {
            return false;
        }

        public bool Hide()
        {
            return false;
        }

        public bool Restore()
        {
            return false;
        }

        public bool RestoreMinimized()
        {
            return false;
        }

        public bool RestoreMinimizedInactive()
        {
            return false;
        }

        private Point GetLocation()
        {
            lock (_sync)
            {
                return _location;
            }
        }

        private void SetLocation(Func<Point, Point> newLocationFunc)
        {
            Point prevValue;
            Point newValue;

            lock (_sync)
            {
                prevValue = _location;
                // The function runs inside the lock, so it sees the latest location and no other
                // setter can interleave between the read and the write.
                newValue = newLocationFunc(prevValue);
                _location = newValue;
            }

            // The event is raised after the lock is released, so handlers that read or set
            // Location do not run while holding it; an unchanged value raises nothing.
            if (newValue != prevValue)
            {
                this.RaiseEvent(LocationChanged, EventArgs.Empty);
            }
        }

        private Size GetSize()
        {
            lock (_sync)
            {
                return _size;
            }
        }

        private void SetSize(Func<Size, Size> newSizeFunc)
        {
            Size prevValue;
            Size newValue;

            lock (_sync)
            {
                prevValue = _size;
                newValue = newSizeFunc(prevValue);
                _size = newValue;
            }

            if (newValue != prevValue)
            {
                // The args carry both the old and the new size, so listeners can tell which
                // dimension changed.
                var args = new PropertyChangedEventArgs<Size>(prevValue, newValue);

                this.RaiseEvent(SizeChanged, args);
            }
        }
    }
}
