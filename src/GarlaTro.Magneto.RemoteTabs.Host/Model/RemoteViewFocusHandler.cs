/*
 * Routes clicks reported by remote processes to the controller of the clicked remote view and
 * activates it. Views register by native handle, and each click is queued onto the UI task
 * factory. There, stale clicks are dropped by timestamp and the target's parent chain is walked up
 * to a registered handle. Activation needs that handle to be a direct child of the controller's
 * window, and that window must be visible.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Windows;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal sealed class RemoteViewFocusHandler : IRemoteViewFocusHandler
    {
        private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");

        private readonly ConcurrentDictionary<IntPtr, IRemoteViewController> _remoteViewHandleToControllerMap =
            new ConcurrentDictionary<IntPtr, IRemoteViewController>();

        private readonly IWindowsApi _windowsApi;
        private readonly TaskFactory _uiTaskFactory;
        /// <summary>
        /// Holds the last accepted click; it starts at long.MinValue so that the first click with
        /// any greater timestamp is accepted.
        /// </summary>
        private RemoteNativeWindowsMessage _latestClickEventInfo = new RemoteNativeWindowsMessage
        {
            Timestamp = long.MinValue
        };

        public RemoteViewFocusHandler(IWinEventHookSubscriber winEventHookSubscriber, IWindowsApi windowsApi,
            TaskFactory uiTaskFactory)
        {
            Guard.ArgumentIsNotNull(winEventHookSubscriber, nameof(winEventHookSubscriber));
            Guard.ArgumentIsNotNull(windowsApi, nameof(windowsApi));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));

            _windowsApi = windowsApi;
            _uiTaskFactory = uiTaskFactory;
        }

        public IDisposable Register(IntPtr remoteViewHandle, IRemoteViewController remoteViewController)
        {
            // If the handle is already registered, TryAdd keeps the existing controller and this
            // one is not stored; the returned disposable removes whatever entry the handle has.
            _remoteViewHandleToControllerMap.TryAdd(remoteViewHandle, remoteViewController);
            return Disposable.Create(() =>
            {
                _remoteViewHandleToControllerMap.TryRemove(remoteViewHandle, out _);
            });
        }

        public void OnClicked(RemoteNativeWindowsMessage eventData)
        {
            Guard.ArgumentIsNotNull(eventData, nameof(eventData));

            // Work is queued onto the UI task factory and not awaited, so this returns before any
            // controller is activated.
            _uiTaskFactory.StartNew(() => { OnClickedCore(eventData); });
        }

        public void OnClicked(IRemoteViewController controller)
        {
            controller.Activate();
        }

        private void OnClickedCore(RemoteNativeWindowsMessage eventData)
        {
            // Drops clicks that are not newer than the last accepted one: after a click stamped
            // 100, another stamped 100 or 90 is ignored, while 101 is processed.
            if (_latestClickEventInfo.Timestamp >= eventData.Timestamp)
            {
                return;
            }

            _latestClickEventInfo = eventData;

            IRemoteViewController remoteViewController = null;
            var diving = eventData.Target;

            // Climbs through parents from the clicked window until a registered handle is found or
            // GetParent returns zero; diving then holds the matched handle.
            while (!_remoteViewHandleToControllerMap.TryGetValue(diving, out remoteViewController) &&
                   diving != IntPtr.Zero)
            {
                diving = _windowsApi.GetParent(diving);
            }

            if (remoteViewController != null &&
                diving != IntPtr.Zero &&
                remoteViewController.ControllerSet.UiComponent.TryGetController(out IWindow window))
            {
                var parent = _windowsApi.GetParent(diving);
                // The registered view must be a direct child of its controller's window; a match
                // nested deeper, or under another window, is ignored.
                if (parent != window.Handle)
                {
                    return;
                }

                if (_windowsApi.IsWindowVisible(window.Handle))
                {
                    try
                    {
                        Logger.DebugFormat("Activating window {0}", window.Handle);
                        remoteViewController.Activate();
                    }
                    catch (Exception e)
                    {
                        Logger.ErrorFormat("Exception while activating window {0}", e, window.Handle);
                        throw;
                    }
                }
            }
        }
    }
}
