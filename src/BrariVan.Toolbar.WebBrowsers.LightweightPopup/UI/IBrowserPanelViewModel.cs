/*
 * View model contract for a browser panel. It saves and restores BrowserPanelState and exposes the
 * native browser handle and a loading flag. It raises events for close, handle changes, session
 * expiry and renewal, load status and location.
 */
using System;
using System.Threading.Tasks;
using GarlaTro.UI.Contracts.Layout;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI
{
    public interface IBrowserPanelViewModel : IStateOriginator<BrowserPanelState>
    {
        bool ShowLoadingPlaceHolder { get; }
        event Action ViewClosed;

        Task<IntPtr> BrowserHandle { get; }
        event Action<IntPtr> BrowserHandleChangedReplay;

        event Action<Action> SessionExpired;
        event Action SessionRenewing;

        event Action<LoadStatusInfo, ClientReactionStrategies> LoadStatusUpdated;
        event Action LocationChanged;

        void OnBrowserPanelLoaded();
    }
}
