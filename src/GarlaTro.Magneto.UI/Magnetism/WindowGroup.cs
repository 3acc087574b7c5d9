/*
 * Keeps a cached rectangle for each window in a group and moves, minimizes, restores, reorders and
 * resizes the group's windows together through the Windows API wrapper. Refresh reads the live
 * window rectangles into the cache. Move only shifts the cached rectangles, and Commit later
 * pushes them to the windows in one SetWindowsPosition call, so Move must come before Commit. Each
 * private worker takes a filter index whose window it skips; the public methods pass -1, which
 * matches no index, so every window is affected. ActiveWindowGroup wraps a group with one window
 * marked active: it handles that window first and applies the remaining work to the others.
 */
namespace GarlaTro.Magneto.UI.Magnetism
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows;
    using BrariVan.Common;
    using BrariVan.Shell.Contracts;
    using GarlaTro.Infrastructure.Contracts.MemoryMappedFiles;
    using GarlaTro.UI.WinAPI;

    internal sealed class WindowGroup : IWindowGroup
    {
        /// <summary>
        /// Sixteen bytes, the marshalled size of a Guid, which is exactly what
        /// NotifyIsGroupedChanged writes into the shared file.
        /// </summary>
        private static readonly int GroupIdCapacity = Marshal.SizeOf(typeof(Guid));

        private readonly Guid _id;
        private readonly IScreenService _screen;
        private readonly IWindowsApi _api;
        private readonly IMagnetismConstants _constants;
        private readonly IMemoryMappedFileFactory _mappedFileFactory;
        /// <summary>
        /// _handles, _rectangles and _corrections are parallel arrays: the same index refers to the
        /// same window in all three. _corrections holds the offset the screen service last added to
        /// each rectangle during Move.
        /// </summary>
        private readonly IntPtr[] _handles;
        private readonly Rect[] _rectangles;
        private readonly Vector[] _corrections;

        public WindowGroup(
                Guid id,
                IScreenService screen,
                IWindowsApi api,
                IMagnetismConstants constants,
                IMemoryMappedFileFactory mappedFileFactory,
                IntPtr[] handles)
        {
            Guard.ArgumentIsNotNull(api, nameof(api));
            Guard.ArgumentIsNotNull(handles, nameof(handles));
            Guard.ArgumentIsNotNull(screen, nameof(screen));
            Guard.ArgumentIsNotNull(constants, nameof(constants));
            Guard.ArgumentIsNotNull(mappedFileFactory, nameof(mappedFileFactory));
            // An empty group is rejected, which also keeps GetPosition(0) within range.
            Guard.ArgumentSatisfies(handles.Length > 0, nameof(handles));

            this._id = id;
            this._screen = screen;
            this._api = api;
            this._constants = constants;
            this._mappedFileFactory = mappedFileFactory;
            // The caller's array is kept as is, not copied; the factory always passes a fresh
            // array from ToArray or a new one-element array.
            this._handles = handles;
            this._rectangles = new Rect[handles.Length];
            this._corrections = new Vector[handles.Length];
            // Fills the cache from the live windows so the group is usable at once, with every
            // correction starting at zero.
            this.Refresh();
        }

        public Guid Id => this._id;

        public IEnumerable<IntPtr> Handles => this._handles;

        /// <summary>
        /// Returns the cached array itself rather than a copy, so later Move calls are visible
        /// through the returned sequence.
        /// </summary>
        public IEnumerable<Rect> GetRectangles()
        {
            return this._rectangles;
        }

        public void Refresh()
        {
            for (var index = 0; index < this._handles.Length; index++)
            {
                var handle = this._handles[index];
                var rectangle = this._api.GetWindowRect(handle);
                // Each cached rectangle is replaced by the window's current one and its correction
                // is reset, so any Move not yet committed is discarded.
                this._rectangles[index] = new Rect(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
                this._corrections[index] = new Vector(0, 0);
            }
        }

        /// <summary>
        /// EnableResize and DisableResize send the configured message to each window with both
        /// parameters zero; the cache is left unchanged.
        /// </summary>
        public void EnableResize()
        {
            foreach (var handle in this._handles)
            {
                this._api.SendMessage(
                    handle,
                    this._constants.EnableResizeWindowsMessage,
                    IntPtr.Zero,
                    IntPtr.Zero);
            }
        }

        public void DisableResize()
        {
            foreach (var handle in this._handles)
            {
                this._api.SendMessage(
                    handle,
                    this._constants.DisableResizeWindowsMessage,
                    IntPtr.Zero,
                    IntPtr.Zero);
            }
        }

        public void Restore()
        {
            this.Restore(-1);
        }

        public void Minimize()
        {
            this.Minimize(-1);
        }

        /// <summary>
        /// The first window's cached top-left stands for the whole group's position.
        /// </summary>
        public Point GetPosition()
        {
            return this.GetPosition(0);
        }

        public void NotifyIsGroupedChanged()
        {
            // A group with one window no longer groups anything, so that window alone is sent the
            // ungroup message.
            if (this._handles.Length == 1)
            {
                this._api.SendMessage(
                    this._handles[0],
                    this._constants.UngroupWindowsMessage,
                    IntPtr.Zero,
                    IntPtr.Zero);
            }
            else
            {
                // The group id is written to a memory-mapped file sized for one Guid, and the
                // file's handle is sent to every window along with this process id. file.Dispose
                // is handed to the call instead of being invoked here, so releasing the file is
                // left to that call.
                var file = this._mappedFileFactory.Create(GroupIdCapacity);
                file.Write(this._id);
                this._api.SendMessage(
                    this._handles,
                    this._constants.GroupWindowsMessage,
                    new IntPtr(this._api.ProcessId),
                    file.Handle,
                    IntPtr.Zero,
                    file.Dispose);
            }
        }

        public void BringToFront()
        {
            this.BringToFront(-1, IntPtr.Zero);
        }

        public void Commit()
        {
            this.Commit(-1);
        }

        public void Move(Vector vector)
        {
            this.Move(-1, vector);
        }

        /// <summary>
        /// Returns a view with the matching window marked active, or this group itself when the
        /// handle is not a member.
        /// </summary>
        public IWindowGroup GetActivePosition(IntPtr windowHandle)
        {
            for (var index = 0; index < this._handles.Length; index++)
            {
                if (this._handles[index] == windowHandle)
                {
                    return new ActiveWindowGroup(this, index);
                }
            }

            return this;
        }

        /// <summary>
        /// Before applying vector, the correction stored by the previous Move is subtracted, which
        /// undoes it so corrections don't build up. Example: a rectangle at x=0 moves by (10,0) and
        /// the screen corrects by (-5,0), giving x=5 with (-5,0) stored. The next move of (3,0)
        /// offsets by (8,0), giving x=13, the uncorrected 0+10+3, which is then corrected again if
        /// needed.
        /// </summary>
        private void Move(int filterIndex, Vector vector)
        {
            for (var index = 0; index < this._rectangles.Length; index++)
            {
                if (index != filterIndex)
                {                    
                    var rectangle = this._rectangles[index];
                    var correctionVector = vector - this._corrections[index];
                    rectangle.Offset(correctionVector);
                    // When the screen service returns a correction, it is applied and remembered.
                    // Otherwise the stored correction is cleared so the next Move isn't adjusted.
                    if (this._screen.TryCorrectPosition(rectangle, out correctionVector))
                    {
                        rectangle.Offset(correctionVector);
                        this._corrections[index] = correctionVector;
                    }
                    else
                    {
                        this._corrections[index] = new Vector(0, 0);
                    }

                    // Rect is a struct, so the modified copy has to be written back into the
                    // array.
                    this._rectangles[index] = rectangle;
                }
            }
        }

        /// <summary>
        /// Restore and Minimize both call ShowWindow once for each window except the one at
        /// filterIndex.
        /// </summary>
        private void Restore(int filterIndex)
        {
            for (var index = 0; index < this._handles.Length; index++)
            {
                if (index != filterIndex)
                {
                    this._api.ShowWindow(this._handles[index], WindowShowOption.Restore);
                }
            }
        }

        private void Minimize(int filterIndex)
        {
            for (var index = 0; index < this._handles.Length; index++)
            {
                if (index != filterIndex)
                {
                    this._api.ShowWindow(this._handles[index], WindowShowOption.Minimized);
                }
            }
        }

        /// <summary>
        /// Builds one descriptor per window except filterIndex, each with an empty RECT and the
        /// configured bring-to-front flags, and applies them all in a single SetWindowsPosition
        /// call. handleInsertAfter is shared by all descriptors: zero for the whole group, or the
        /// active window's handle when called from ActiveWindowGroup.
        /// </summary>
        private void BringToFront(int filterIndex, IntPtr handleInsertAfter)
        {
            var descriptors = new List<WindowPositionDescriptor>(this._handles.Length);
            for (var index = 0; index < this._handles.Length; index++)
            {
                if (index != filterIndex)
                {                    
                    var handle = this._handles[index];
                    var descriptor = new WindowPositionDescriptor(
                        handle,
                        handleInsertAfter,
                        default(RECT),
                        this._constants.BringToFrontWindowFlags);
                    descriptors.Add(descriptor);
                }
            }

            this._api.SetWindowsPosition(descriptors);
        }

        /// <summary>
        /// There is no bounds check here; callers pass 0 or an index found by GetActivePosition.
        /// </summary>
        private Point GetPosition(int index)
        {
            var rectangle = this._rectangles[index];
            return rectangle.TopLeft;
        }        

        private void Commit(int filterIndex)
        {
            var descriptors = new List<WindowPositionDescriptor>(this._handles.Length);
            for (var index = 0; index < this._handles.Length; index++)
            {
                if (index != filterIndex)
                {                     
                    var handle = this._handles[index];
                    var rectangle = this._rectangles[index];
                    // Converts each double rectangle to Win32 left, top, right, bottom; the int
                    // casts drop the fraction, so 10.7 becomes 10.
                    var descriptor = new WindowPositionDescriptor(
                            handle,
                            IntPtr.Zero,
                            new RECT((int)rectangle.Left, (int)rectangle.Top, (int)rectangle.Right, (int)rectangle.Bottom),
                            this._constants.CommitWindowFlags);
                    descriptors.Add(descriptor);
                }
            }

            this._api.SetWindowsPosition(descriptors);
        }

        /// <summary>
        /// Treats the window at index as the one driving the operation. Move, Commit, Restore,
        /// Minimize and BringToFront keep it out of the work applied to the rest, while Refresh,
        /// resize, notification and lookups forward unchanged. It reads and writes the wrapped
        /// group's private arrays directly, so both share one cache.
        /// </summary>
        private sealed class ActiveWindowGroup : IWindowGroup
        {
            private readonly int index;
            private readonly WindowGroup position;

            public ActiveWindowGroup(WindowGroup position, int index)
            {
                this.position = position;
                this.index = index;
            }

            public Guid Id => this.position.Id;

            public IEnumerable<IntPtr> Handles => this.position.Handles;

            public IEnumerable<Rect> GetRectangles()
            {
                return this.position.GetRectangles();
            }

            public void BringToFront()
            {
                // The active window's own handle is the insert-after handle for the others, and
                // the active window itself gets no descriptor.
                this.position.BringToFront(this.index, this.position._handles[this.index]);
            }

            public void Commit()
            {
                this.position.Commit(this.index);
            }

            public void Refresh()
            {
                this.position.Refresh();
            }

            public void Move(Vector vector)
            {
                // The active rectangle moves first, and the resulting vector is then passed on to
                // the rest so the windows keep their relative layout.
                var rectangle = this.position._rectangles[this.index];
                rectangle.Offset(vector);
                var correctionVector = new Vector(0, 0);
                // A window alone in its group is never corrected here. With more windows, the
                // screen service's correction is added to vector, so the others shift by the same
                // corrected amount: a request of (10,0) with a (-4,0) correction moves them by
                // (6,0), less each one's stored correction.
                if (this.position._handles.Length != 1 &&
                    this.position._screen.TryCorrectPosition(rectangle, out correctionVector))
                {
                    rectangle.Offset(correctionVector);
                    vector += correctionVector;
                    this.position._corrections[this.index] = correctionVector;
                }
                else
                {
                    this.position._corrections[this.index] = new Vector(0, 0);
                }

                this.position._rectangles[this.index] = rectangle;
                // Filtering by index keeps the active rectangle from being offset twice.
                this.position.Move(this.index, vector);
            }

            public void EnableResize()
            {
                this.position.EnableResize();
            }

            public void DisableResize()
            {
                this.position.DisableResize();
            }

            public void Restore()
            {
                this.position.Restore(this.index);
            }

            public void Minimize()
            {
                this.position.Minimize(this.index);
            }

            public Point GetPosition()
            {
                return this.position.GetPosition(this.index);
            }

            public void NotifyIsGroupedChanged()
            {
                this.position.NotifyIsGroupedChanged();
            }

            public IWindowGroup GetActivePosition(IntPtr windowHandle)
            {
                return this.position.GetActivePosition(windowHandle);
            }
        }
    }
}
