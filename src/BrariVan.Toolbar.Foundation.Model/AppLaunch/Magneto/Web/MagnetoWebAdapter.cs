/*
 * Forwards browser notifications to a remote IMagnetoWeb host reached at the address passed to the
 * base adapter, covering session state, window handle, title, size, window actions, dialogs,
 * flashing, layout, menu items, load status, badges and tab colour. Each public method logs its
 * call and then routes it through the base class's WrapWcfCall or WrapWcfCallAsync. The adapter
 * also listens to the running application repository for the app keyed "MagnetoWeb". It keeps a
 * closed flag that OnBrowserHandleChanged and Close check so they can skip the remote call. All
 * other methods call the host whatever the flag holds.
 */
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    internal class MagnetoWebAdapter : InteropAdapter<IMagnetoWeb>, IMagnetoWebAdapter
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoWebAdapter>();
        /// <summary>
        /// Kept so the event handlers can swap their own subscriptions later.
        /// </summary>
        private readonly IRunningApplicationRepository _runningApplicationRepository;

        public MagnetoWebAdapter(string address, IRunningApplicationRepository runningApplicationRepository)
                : base(address)
        {
            _runningApplicationRepository = runningApplicationRepository;
            // Only the closed handler is attached at first, matching the flag's initial false
            // value.
            runningApplicationRepository.ApplicationInstanceClosed += OnAppInstanceClosed;
        }

        /// <summary>
        /// Ignores every other app key. For "MagnetoWeb" it sets the flag and swaps this
        /// subscription for the started handler. At most one of the two handlers is attached at any
        /// time, so a second close is not observed until a start arrives.
        /// </summary>
        private void OnAppInstanceClosed(IApplicationRunningState state, IRunningApplication app, ApplicationClosedEventArgs args)
        {
            if (app.LaunchMessage.AppKey == "MagnetoWeb")
            {
                _magnetoWebClosed = true;
                _runningApplicationRepository.ApplicationInstanceClosed -= OnAppInstanceClosed;
                _runningApplicationRepository.ApplicationInstanceStarted += OnAppInstanceStarted;
            }
        }

        /// <summary>
        /// Mirror of OnAppInstanceClosed: a matching start clears the flag and re-arms the closed
        /// handler.
        /// </summary>
        private void OnAppInstanceStarted(IApplicationRunningState state, IRunningApplication app)
        {
            if (app.LaunchMessage.AppKey == "MagnetoWeb")
            {
                _magnetoWebClosed = false;
                _runningApplicationRepository.ApplicationInstanceStarted -= OnAppInstanceStarted;
                _runningApplicationRepository.ApplicationInstanceClosed += OnAppInstanceClosed;
            }
        }

        /// <summary>
        /// Volatile so the notification methods read the latest value written by the event handlers
        /// without taking a lock.
        /// </summary>
        private volatile bool _magnetoWebClosed = false;

        public async Task OnSessionExpired(int browserAppId)
        {
            Log.Info($"{nameof(OnSessionExpired)} {browserAppId}");
            // FromAsync wraps the host's Begin/End pair in a Task. The following log line runs
            // only if the awaited call completes without throwing.
            await WrapWcfCallAsync(host => Task.Factory.FromAsync(host.BeginOnSessionExpired, host.EndOnSessionExpired, browserAppId, null));
            Log.Info($"{nameof(OnSessionExpired)}({browserAppId}) completed");
        }

        public void OnSessionRestoring(int browserAppId)
        {
            Log.Info($"{nameof(OnSessionRestoring)} {browserAppId}");
            WrapWcfCall(host => host.OnSessionRestoring(browserAppId));
        }

        public void OnBrowserHandleChanged(int browserAppId, IntPtr browserHandle, int? browserId)
        {
            Log.Info($"{nameof(OnBrowserHandleChanged)} {browserAppId}");
            // Once the app is known to be closed, the handle notice is dropped instead of being
            // sent to the host.
            if (_magnetoWebClosed)
            {
                // A zero handle is a removal, which is expected after shutdown, so it logs at info
                // level. A real handle change that cannot be delivered logs a warning.
                if (browserHandle == IntPtr.Zero)
                {
                    Log.Info($"Browser {browserAppId}: cannot notify Magneto Web about removing browser because it is already closed");
                }
                else
                {
                    Log.Warn($"Browser {browserAppId}: cannot notify Magneto Web about changing browser because it is already closed");
                }

                return;
            }

            WrapWcfCall(host => host.OnBrowserHandleChanged(browserAppId, browserHandle, browserId));
        }

        public void ChangeTitle(int browserId, string title)
        {
            Log.Info($"{nameof(ChangeTitle)} {browserId}");
            WrapWcfCall(host => host.ChangeTitle(browserId, title));
        }

        public void Resize(int browserId, int width, int height)
        {
            Log.Info($"{nameof(Resize)} {browserId}");
            WrapWcfCall(host => host.Resize(browserId, width, height));
        }

        public void ConnectivityChecked(int browserId, ConnectivityCheckResultDto connectivityCheckResult)
        {
            // Only logs; the connectivity result is never passed to the host.
            Log.Info($"{nameof(ConnectivityChecked)} {browserId} - no need to send to MagnetoWeb");
        }

        public void ApplyWindowAction(int browserId, WebBrowserWindowAction windowAction)
        {
            Log.Info($"{nameof(ApplyWindowAction)} {browserId}");
            WrapWcfCall(host => host.ApplyWindowAction(browserId, windowAction));
        }

        public void Close(int browserId)
        {
            Log.Info($"{nameof(Close)} {browserId}");
            // Same guard as in OnBrowserHandleChanged: after the app has closed, the close notice
            // is logged and not sent.
            if (_magnetoWebClosed)
            {
                Log.Info($"Browser {browserId}: cannot notify Magneto Web about closing browser because it is already closed");
                return;
            }

            WrapWcfCall(host => host.Close(browserId));
        }

        public bool TryShowDialog(int browserId, WebBrowserDialogDescriptorDto dialogDescriptor)
        {
            Log.Info($"{nameof(TryShowDialog)} {browserId}");
            // The bool comes straight from the host's TryShowDialog through WrapWcfCall.
            return WrapWcfCall(host => host.TryShowDialog(browserId, dialogDescriptor));
        }

        public void ChangeFlashing(int browserId, WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor)
        {
            Log.Info($"{nameof(ChangeFlashing)} {browserId}");
            WrapWcfCall(host => host.ChangeFlashing(browserId, windowFlashingDescriptor));
        }

        public async Task OnLayoutUpdated(int browserAppId)
        {
            Log.Info($"{nameof(OnLayoutUpdated)} {browserAppId}");
            await WrapWcfCallAsync(host => Task.Factory.FromAsync(host.BeginOnLayoutUpdated, host.EndOnLayoutUpdated, browserAppId, null));
            Log.Info($"{nameof(OnLayoutUpdated)}({browserAppId}) completed");
        }

        public void CreateMenuItem(int browserId, WebBrowserMenuItemCreateMessageDto itemDescriptor)
        {
            Log.Info($"{nameof(CreateMenuItem)} {browserId}");
            // Calls the host's TryCreateMenuItem; any result it returns is not passed back to the
            // caller.
            WrapWcfCall(host => host.TryCreateMenuItem(browserId, itemDescriptor));
        }

        public void RemoveMenuItems(int browserId, WebBrowserMenuItemKeyMessageDto[] items)
        {
            Log.Info($"{nameof(RemoveMenuItems)} {browserId}");
            WrapWcfCall(host => host.TryRemoveMenuItems(browserId, items));
        }

        public void LoadStatusChanged(int browserId, WebBrowserLoadStatusChangedDto loadStatus)
        {
            Log.Info($"{nameof(LoadStatusChanged)} {browserId}");
            WrapWcfCall(host => host.LoadStatusChanged(browserId, loadStatus));
        }

        public void SetBadge(int browserId, BrowserBadgeDto badge)
        {
            Log.Info($"{nameof(SetBadge)} {browserId}");
            WrapWcfCall(host => host.SetBadge(browserId, badge));
        }

        public BrowserBadgeDto GetBadge(int browserAppId)
        {
            Log.Info($"{nameof(GetBadge)} {browserAppId}");
            // Returns the badge the host reports for this browser app id.
            return WrapWcfCall(host => host.GetBadge(browserAppId));
        }

        public void SetTabStatusColor(int browserId, TabStatusColor tabStatusColor)
        {
            Log.Info($"{nameof(SetTabStatusColor)} {browserId}");
            WrapWcfCall(host => host.SetTabStatusColor(browserId, tabStatusColor));
        }
    }
}
