using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;

using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Modularity;

using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace GarlaTro.UI.Windows.Strategies.WindowOwnerStrategies
{
    /// <summary>
    /// Keeps a window's owner handle in step with its owner controller: re-binds on owner region
    /// changes and when the owner window closes, and stops at the first of the window closing, the
    /// controller being destroyed or its region changing to another window.
    /// </summary>
    internal sealed class OwnerSubscription
    {
        private readonly IWindow _window;
        private readonly TaskFactory _taskFactory;
        private readonly IUiRepository _repository;
        private readonly IController _controller;
        private readonly IController _ownerController;
        private IWindow _ownerWindow;
        private bool _isClosed;

        #region Constructors

        public OwnerSubscription(IUiRepository repository, IController controller, IController ownerController, IWindow window, IWindow ownerWindow, TaskFactory taskFactory)
        {
            _window = window;
            _taskFactory = taskFactory;
            _repository = repository;
            _controller = controller;
            _ownerController = ownerController;
            _window.Closed += OnWindowClosed;
            _controller.RegionKeyChanged += RegionKeyChanged;
            _controller.Destroyed += OnComponentDestroyed;
            _ownerController.RegionKeyChanged += OwnerRegionKeyChanged;
            BindOwnerWindow(ownerWindow);
        }

        #endregion Constructors

        #region Public Properties

        public bool IsClosed
        {
            get { return _isClosed; }
        }

        #endregion Public Properties

        #region Helper Methods

        /// <summary>
        /// Idempotent; every handler subscribed in the constructor and on the current owner window
        /// is removed once.
        /// </summary>
        public void Close()
        {
            if (!_isClosed)
            {
                _isClosed = true;
                _window.Closed -= OnWindowClosed;
                _ownerController.RegionKeyChanged -= OwnerRegionKeyChanged;
                _controller.RegionKeyChanged -= RegionKeyChanged;
                _controller.Destroyed -= OnComponentDestroyed;

                if (_ownerWindow != null)
                {
                    _ownerWindow.Closing -= OwnerWindowClosing;
                }
            }
        }

        #endregion Helper Methods

        #region Private Event Handlers

        private void OnComponentDestroyed(object sender, EventArgs e)
        {
            Close();
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            Close();
        }

        private void RegionKeyChanged(object sender, PropertyChangedEventArgs<UiKey> e)
        {
            // ChildWindow that has this Window in the Ancestors collection can be closed in the meanwhile

            IWindow window;

            // The region change may move the component into another window or remove it from the
            // tree; then this subscription no longer belongs to the window and stops.
            if (!_repository.TryResolveControllerInTree(_controller.ComponentKey, out window) ||
                window.Handle != _window.Handle)
            {
                Close();
            }
        }

        private void OwnerWindowClosing(object sender, CancelEventArgs e)
        {
            // Another Closing handler may have cancelled the close; the owner then stays, so the
            // binding must not be touched.
            if (e.Cancel)
            {
                // The owner window has been cancelled from closing - maybe by the user, maybe deliberately by some other subscription

                // Following actions should be performed only if the window closing has not been cancelled (in next subscription closing won't be canceled)
                return;
            }

            // Window Closing and Disposing adjusted order of event handlers causes that this subscription is executed before the main Window subscription
            //
            //  - Window will try to be closed on OwnerWindow.Closing to synchonize lifetime of windows
            //  - OwnerWindow is close the same as the Window
            // 
            //  - Window.BringToFront is called to calculate ZOrder

            UnBindOwnerWindow();

            // Cleared before the owner is destroyed so this window is not closed along with it.
            _window.OwnerHandle = IntPtr.Zero;

            // Re-binding is deferred through the task factory, so it runs after the closing owner
            // has finished its events and a new owner can be resolved.
            _taskFactory.StartNew(BindOwnerWindowAndBringToFront);

            // The Window subscription will try to close an unloaded owner - but IWindow.BringToFront will fail, because the window is destroyed (windows are destroyed after all events are raised)
        }

        private void OwnerRegionKeyChanged(object sender, PropertyChangedEventArgs<UiKey> e)
        {
            UnBindOwnerWindow();
            BindOwnerWindowAndBringToFront();
        }

        #endregion Private Event Handlers

        #region Helper Methods

        private void BindOwnerWindowAndBringToFront()
        {
            // The deferred call can run after Close; once closed it must not bind again or
            // subscribe to an owner's Closing.
            if (_isClosed)
            {
                // Close may be executed between
                return;
            }

            IWindow ownerWindow;

            // The owner controller is tried first; if it no longer resolves, the window holding
            // this component's region is used as the owner.
            if ((_repository.TryResolveControllerInTree(_ownerController.ComponentKey, out ownerWindow) ||
                _repository.TryResolveControllerInTree(_controller.RegionKey, out ownerWindow)))
            {
                BindOwnerWindow(ownerWindow);
            }

            _window.BringToFront();
        }


        private void BindOwnerWindow(IWindow ownerWindow)
        {
            // A window must never own itself; in that case no owner is bound and the owner handle
            // is left unchanged.
            if (ownerWindow.Handle == _window.Handle)
            {
                // This is a hotfix to correct the window z-order in the situation when a popup created in the view constructor appears above the application window when the application window is created asynchronously

                // Autobahn precondition: popup window is really created in the view constructor or registered to the view creation as an activated item (includes popup)
                // Workitem 36646: The popup window is moved to the top, possibly overlapping the other application windows - when the application window is activated from taskbar
                // HotFix: when there is no other task and the popup owner is itself then the popup window becomes the owner-less window and Windows then move the popup window to the top
                //  - the popup does not have to be moved on the top
                //  - the application window will be re-activated when the asynchronous creation of windows finishes => style WS_EX_TOPMOST was removed to allow reorganizing ZOrder of the windows
                // The issue is rare and the solution should work in the most situations

                // The popup should not have an owner to prevent it from overlapping the application window
                // The solution to it -> it was not possible to unregister the popup as an activation strategy, because popup window was not created yet - it has Handle == 0;
                //  The handle could change and it does not help

                return;
            }

            _ownerWindow = ownerWindow;
            _ownerWindow.Closing += OwnerWindowClosing;
            _window.OwnerHandle = ownerWindow.Handle;
        }

        /// <summary>
        /// Unsubscribes before clearing the handle, so a later Close does not detach from an owner
        /// already released.
        /// </summary>
        private void UnBindOwnerWindow()
        {
            IWindow ownerWindow = _ownerWindow;

            if (ownerWindow != null)
            {
                _ownerWindow = null;

                ownerWindow.Closing -= OwnerWindowClosing;
            }

            _window.OwnerHandle = IntPtr.Zero;
        }

        #endregion Helper Methods
    }
}
