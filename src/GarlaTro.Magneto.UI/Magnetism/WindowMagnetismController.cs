/*
 * Tracks one window's magnetism state and turns its window events into calls on a shared
 * IWindowGroupRepository. Each public handler forwards to the current state object, so the same
 * event can regroup, ungroup, snap or do nothing depending on whether the window is inactive,
 * active, being dragged or destroyed. The state objects are singletons shared by every controller
 * and hold no per-window data. That data lives in the controller's fields (the last known size and
 * the saved resize mode) and is reached through the controller passed into every handler.
 * Transitions go DefaultState ↔ ActiveState on activation, ActiveState → MovingState → ActiveState
 * around a drag, and any alive state → EmptyState on destruction.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.WinAPI;
using BrariVan.Common;
using ResizeMode = System.Windows.ResizeMode;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace GarlaTro.Magneto.UI.Magnetism
{
    //////////////////////////////////////////////////////////////////////////////////
    //
    // Controller for windows magnetism.
    //
    //////////////////////////////////////////////////////////////////////////////////
    internal sealed class WindowMagnetismController : IWindowMagnetismController
    {
        /// <summary>
        /// Base of all states: every handler is a no-op, so a state overrides only the events it
        /// reacts to and ignores the rest. Handlers receive the controller as an argument instead
        /// of holding one, which is what lets a single instance serve every window.
        /// </summary>
        private abstract class BaseState
        {
            public virtual void OnBeginSizeMove(WindowMagnetismController controller)
            {
            }

            public virtual void OnEndSizeMove(WindowMagnetismController controller)
            {
            }

            /// <returns>Return true in case windowPosition is changed</returns>
            public virtual bool OnPositionChanging(WindowMagnetismController controller, ref WindowPos windowPosition)
            {
                // Only MovingState changes the position, so the default leaves the WINDOWPOS
                // untouched and tells the caller not to write it back.
                return false;
            }

            public virtual void OnPositionChanged(WindowMagnetismController controller)
            {
            }

            public virtual void OnDestroyed(WindowMagnetismController controller)
            {
            }

            public virtual void OnActivate(WindowMagnetismController controller)
            {
            }

            public virtual void OnMaximized(WindowMagnetismController controller)
            {
            }

            public virtual void OnMinimized(WindowMagnetismController controller)
            {
            }

            public virtual void OnEnableResize(WindowMagnetismController controller)
            {
            }

            public virtual void OnDisableResize(WindowMagnetismController controller)
            {
            }

            public virtual void OnDeactivate(WindowMagnetismController controller)
            {
            }

            public virtual void OnResized(WindowMagnetismController controller, Size size)
            {
            }

            public virtual void OnGrouped(WindowMagnetismController controller, Guid groupId)
            {
            }

            public virtual void OnUngrouped(WindowMagnetismController controller)
            {
            }
        }

        //////////////////////////////////////////////////////////////////////////////////
        //
        // Abstract state for alive window. I.e. window was not destroyed yet.
        //
        //////////////////////////////////////////////////////////////////////////////////
        private abstract class BaseAliveState : BaseState
        {
            /// <summary>
            /// Unregisters the handle while the component is still reachable, then moves to
            /// EmptyState so any later message for this window is ignored.
            /// </summary>
            public override void OnDestroyed(WindowMagnetismController controller)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;
                controller._repository.Unregister(magnetoWindow.WindowHandle);
                controller.ChangeState(EmptyState.Instance);
            }

            public override void OnActivate(WindowMagnetismController controller)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;
                IWindowGroupRepository groupController = controller._repository;

                // The state is switched before BringToFront, so any notification this window
                // receives while the repository reorders the group is handled by ActiveState.
                controller.ChangeState(ActiveState.Instance);
                groupController.BringToFront(magnetoWindow.WindowHandle);
            }

            public override void OnDeactivate(WindowMagnetismController controller)
            {
                controller.ChangeState(DefaultState.Instance);
            }

            /// <summary>
            /// Handled in every alive state, including during a drag, so group membership reported
            /// for the window is recorded on the component.
            /// </summary>
            public override void OnGrouped(WindowMagnetismController controller, Guid groupId)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;

                magnetoWindow.SetIsGrouped(true);
                magnetoWindow.GroupId = groupId;
            }

            public override void OnUngrouped(WindowMagnetismController controller)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;

                magnetoWindow.SetIsGrouped(false);
                // Guid.Empty marks the window as belonging to no group.
                magnetoWindow.GroupId = Guid.Empty;
            }
        }

        //////////////////////////////////////////////////////////////////////////////////
        //
        // Default state after constuction. Window is not activated and not moved yet
        //
        //////////////////////////////////////////////////////////////////////////////////
        private sealed class DefaultState : BaseAliveState
        {
            /// <summary>
            /// Shared singleton; it holds no per-window data.
            /// </summary>
            public static readonly BaseState Instance = new DefaultState();

            public override void OnPositionChanged(WindowMagnetismController controller)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;
                // An inactive window that already belongs to a group is left as is; only an
                // ungrouped one asks the repository to regroup it after it moves.
                if (magnetoWindow.IsGrouped)
                {
                    return;
                }

                controller._repository.Regroup(magnetoWindow.WindowHandle);
            }

            /// <summary>
            /// Only DefaultState reacts to resize toggling, so disable and enable requests affect
            /// inactive windows; ActiveState and MovingState ignore them.
            /// </summary>
            public override void OnDisableResize(WindowMagnetismController controller)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;

                // The current mode is saved first so OnEnableResize can put it back.
                controller.SetOriginalResizeMode(magnetoWindow.ResizeMode);
                magnetoWindow.ResizeMode = ResizeMode.NoResize;
            }

            public override void OnEnableResize(WindowMagnetismController controller)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;
                // Restores the saved mode; if no disable came first, this is the mode read in the
                // constructor.
                magnetoWindow.ResizeMode = controller.GetOriginalResizeMode();
            }
        }

        //////////////////////////////////////////////////////////////////////////////////
        //
        // State after window is activated.
        //
        //////////////////////////////////////////////////////////////////////////////////
        private sealed class ActiveState : BaseAliveState
        {
            public static readonly BaseState Instance = new ActiveState();

            public override void OnPositionChanged(WindowMagnetismController controller)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;

                // Unlike DefaultState, the active window asks for a regroup on every position
                // change, grouped or not.
                controller._repository.Regroup(magnetoWindow.WindowHandle);
            }

            public override void OnBeginSizeMove(WindowMagnetismController controller)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;
                IWindowGroupRepository repository = controller._repository;
                // Refresh runs before the grouping decision and before the state change.
                repository.Refresh();

                if (!magnetoWindow.IsGroupMoving)
                {
                    // This will remove all window handles from group. We'll try to group them later, after repostion finished
                    repository.Ungroup(magnetoWindow.WindowHandle);
                }

                // Switching to MovingState before DisableResize means that, if a disable
                // notification reaches this window, MovingState ignores it and the dragged window
                // keeps its own resize mode.
                controller.ChangeState(MovingState.Instance);
                repository.DisableResize(magnetoWindow.WindowHandle);
            }

            public override void OnMinimized(WindowMagnetismController controller)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;
                // Only the active window forwards a minimize to the repository; in the other
                // states it is ignored.
                controller._repository.Minimize(magnetoWindow.WindowHandle);
            }

            public override void OnMaximized(WindowMagnetismController controller)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;
                // Maximizing the active window detaches it from its group.
                controller._repository.Ungroup(magnetoWindow.WindowHandle);
            }

            public override void OnResized(WindowMagnetismController controller, Size size)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;
                IWindowGroupRepository repository = controller._repository;

                // Worked cases: stored 800x600 and 800x600 reported leads to Restore; stored
                // 800x600 and 1024x768 reported stores 1024x768 and ungroups; nothing stored yet
                // (0x0) just stores the reported size.
                Size originalSize = controller.GetOriginalSize();
                if (originalSize.IsEmpty)
                {
                    // this is an activated window with newly created group. Just save it's size in this case.
                    controller.SetOriginalSize(size);
                }
                else if (originalSize == size)
                {
                    // An unchanged size is treated as a restore and handed to the repository
                    // instead of breaking the group.
                    repository.Restore(magnetoWindow.WindowHandle);
                }
                else
                {
                    controller.SetOriginalSize(size);
                    // This will remove all window handles from group. We'll try to group them later, after repostion finished
                    repository.Ungroup(magnetoWindow.WindowHandle);
                }
            }
        }

        //////////////////////////////////////////////////////////////////////////////////
        //
        // State when user performes drag action.
        //
        //////////////////////////////////////////////////////////////////////////////////
        private sealed class MovingState : BaseAliveState
        {
            public static readonly BaseState Instance = new MovingState();

            /// <returns>Return true in case windowRect is changed</returns>
            public override bool OnPositionChanging(WindowMagnetismController controller, ref WindowPos windowPosition)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;
                IWindowGroupRepository repository = controller._repository;

                // WindowPos carries the proposed size; a mismatch with the stored size means this
                // step is a resize rather than a plain move.
                var newSize = new Size(windowPosition.Width, windowPosition.Height);
                Size originalSize = controller.GetOriginalSize();
                if (newSize != originalSize)
                {
                    // in case of size is changed just remember the new size.
                    controller.SetOriginalSize(newSize);
                    // Returning false leaves the WINDOWPOS as proposed, so resizing is never
                    // snapped.
                    return false;
                }

                // While Move runs the controller sits in EmptyState, so any event raised for this
                // window as the repository moves windows reaches only no-op handlers. The using
                // block restores MovingState afterwards, even if Move throws.
                using (controller.BeginChangeState(EmptyState.Instance))
                {
                    System.Windows.Point newPosition = new System.Windows.Point(windowPosition.Left, windowPosition.Top);
                    MoveWindowResult moveResult = repository.Move(magnetoWindow.WindowHandle, newPosition);

                    // update windowPosition if necessary.
                    if (moveResult.PositionAdjusted)
                    {
                        // The repository works in doubles; the casts truncate toward zero, e.g.
                        // 120.7 becomes 120.
                        windowPosition.Left = (int) moveResult.Point.X;
                        windowPosition.Top = (int) moveResult.Point.Y;
                    }
                    
                    // True tells the caller to write the changed WINDOWPOS back.
                    return moveResult.PositionAdjusted;
                }
            }

            public override void OnEndSizeMove(WindowMagnetismController controller)
            {
                IMagnetoWindowComponent magnetoWindow = controller._magnetoWindow;
                IWindowGroupRepository repository = controller._repository;

                // Resize is re-enabled and grouping attempted while still in MovingState, so
                // enable notifications for this window are ignored and the group is rebuilt at the
                // new position before returning to ActiveState.
                repository.EnableResize(magnetoWindow.WindowHandle);
                repository.Group(magnetoWindow.WindowHandle);
                controller.ChangeState(ActiveState.Instance);
            }
        }

        //////////////////////////////////////////////////////////////////////////////////
        //
        // Empty state for destructed windows. I.e window was destroyed so only controller
        // remains. Controller is valid until it wasn't disposed by a owner.
        // When we'll need to reuse controller it may be reused (by ChangeState method),
        // but no additional steps to reinitialize windows in repository will be done.
        // After ChangeState method controller is back to work.
        //
        //////////////////////////////////////////////////////////////////////////////////
        private sealed class EmptyState : BaseState
        {
            /// <summary>
            /// Inherits only no-op handlers, so nothing reaches the repository once the window is
            /// destroyed.
            /// </summary>
            public static readonly BaseState Instance = new EmptyState();
        }

        [NotNull]
        private readonly IMagnetoWindowComponent _magnetoWindow;
        [NotNull]
        private readonly IWindowGroupRepository _repository;

        /// <summary>
        /// Current state; replaced only through ChangeState, BeginChangeState and StateKeeper.
        /// </summary>
        private BaseState _state;
        /// <summary>
        /// Last size seen for the window; it is Size.Empty (0x0) until ActiveState or MovingState
        /// stores one.
        /// </summary>
        private Size _originalSize;
        /// <summary>
        /// Resize mode saved by DefaultState.OnDisableResize, kept as an int and cast back to
        /// ResizeMode on read.
        /// </summary>
        private int _originalResizeMode;

        public WindowMagnetismController([NotNull]IMagnetoWindowComponent magnetoWindow, [NotNull]IWindowGroupRepository repository)
        {
            Guard.ArgumentIsNotNull(magnetoWindow, "window");
            Guard.ArgumentIsNotNull(repository, "repository");

            _magnetoWindow = magnetoWindow;
            _repository = repository;
            // Seeded from the current mode so an enable-resize with no prior disable restores the
            // same mode.
            _originalResizeMode = (int)magnetoWindow.ResizeMode;

            // The start state follows the window's activation at construction time; a new
            // controller starts in neither MovingState nor EmptyState.
            _state = magnetoWindow.IsActive ? ActiveState.Instance : DefaultState.Instance;
        }

        /// <summary>
        /// Every public handler only forwards to the current state; OnBeginMove and OnEndMove map
        /// to the states' OnBeginSizeMove and OnEndSizeMove.
        /// </summary>
        public void OnBeginMove()
        {
            _state.OnBeginSizeMove(this);
        }

        public void OnEndMove()
        {
            _state.OnEndSizeMove(this);
        }

        public void OnMinimized()
        {
            _state.OnMinimized(this);
        }

        public void OnMaximized()
        {
            _state.OnMaximized(this);
        }

        public void OnResized(Size size)
        {
            _state.OnResized(this, size);
        }

        public bool OnPositionChanging(ref WindowPos windowPosition)
        {
            // Returns true only when MovingState changed windowPosition.
            return _state.OnPositionChanging(this, ref windowPosition);
        }

        public void OnPositionChanged()
        {
            _state.OnPositionChanged(this);
        }

        public void OnActivate()
        {
            _state.OnActivate(this);
        }

        public void OnDeactivate()
        {
            _state.OnDeactivate(this);
        }

        public void OnDestroyed()
        {
            _state.OnDestroyed(this);
        }

        public void OnEnableResize()
        {
            _state.OnEnableResize(this);
        }

        public void OnDisableResize()
        {
            _state.OnDisableResize(this);
        }

        public void OnGrouped(Guid groupId)
        {
            _state.OnGrouped(this, groupId);
        }

        public void OnUngrouped()
        {
            _state.OnUngrouped(this);
        }

        private ResizeMode GetOriginalResizeMode()
        {
            return (ResizeMode)_originalResizeMode;
        }

        private void SetOriginalResizeMode(ResizeMode resizeMode)
        {
            _originalResizeMode = (int)resizeMode;
        }

        private void SetOriginalSize(Size size)
        {
            _originalSize = size;
        }

        private Size GetOriginalSize()
        {
            return _originalSize;
        }

        private void ChangeState(BaseState newState)
        {
            _state = newState;
        }

        /// <summary>
        /// Switches state now and returns a StateKeeper that puts back the state captured here when
        /// disposed. Use it in a using block so the restore happens on every exit path.
        /// </summary>
        private IDisposable BeginChangeState(BaseState newState)
        {
            BaseState originalState = _state;
            _state = newState;

            return new StateKeeper(this, originalState);
        }

        private sealed class StateKeeper : IDisposable
        {
            private readonly WindowMagnetismController _controller;
            private readonly BaseState _originalState;

            public StateKeeper(WindowMagnetismController controller, BaseState originalState)
            {
                _controller = controller;
                _originalState = originalState;
            }

            #region IDisposable Members

            public void Dispose()
            {
                // Writes back the captured state unconditionally, overriding any ChangeState made
                // inside the scope.
                _controller.ChangeState(_originalState);
            }

            #endregion
        }
    }
}
