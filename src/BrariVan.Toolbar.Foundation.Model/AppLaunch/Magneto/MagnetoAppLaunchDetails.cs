/*
 * Holds the fixed window, popup and workspace settings for launching an app in a Magneto window,
 * and chooses a fallback entry point key when none is given.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Window and workspace launch details of a Magneto-hosted app. With no entry point given, the
    /// calculated one is the browser window kind that fits the popup and maximized flags.
    /// </summary>
    public sealed class MagnetoAppLaunchDetails : IMagnetoAppLaunchDetails
    {
        /// <summary>
        /// Every property is get-only and is set once here.
        /// </summary>
        public MagnetoAppLaunchDetails(string entryPointKey, string bundleAppKey, int initialWidth, int initialHeight,
            bool isInitiallyMaximized, bool isPopup, bool applyDefaultSizeOnLaunch, bool applyDefaultLayoutOnLaunch,
            MagnetoWorkspaceDetails workspaceDetails, bool isBeforeUnloadPermitted = false)
        {
            // Kept exactly as passed, possibly null, so it can differ from
            // CalculatedEntryPointKey.
            InitialEntryPointKey = entryPointKey;
            // A given key always wins. With a null key, popup plus maximized gives
            // MaximizedPopupBrowserWindowEntryPointKey and popup alone gives
            // PopupBrowserWindowEntryPointKey. A non-popup gets BrowserWindowEntryPointKey whether
            // maximized or not.
            CalculatedEntryPointKey = entryPointKey ?? (isPopup
                ? (isInitiallyMaximized ? MagnetoWebConstants.MaximizedPopupBrowserWindowEntryPointKey : MagnetoWebConstants.PopupBrowserWindowEntryPointKey)
                : MagnetoWebConstants.BrowserWindowEntryPointKey);
            BundleAppKey = bundleAppKey;
            InitialWidth = initialWidth;
            InitialHeight = initialHeight;
            IsInitiallyMaximized = isInitiallyMaximized;
            IsPopup = isPopup;
            ApplyDefaultSizeOnLaunch = applyDefaultSizeOnLaunch;
            ApplyDefaultLayoutOnLaunch = applyDefaultLayoutOnLaunch;
            WorkspaceDetails = workspaceDetails;
            // False when the caller omits it.
            IsBeforeUnloadPermitted = isBeforeUnloadPermitted;
        }

        public string InitialEntryPointKey { get; }
        public string CalculatedEntryPointKey { get; }
        public bool IsBeforeUnloadPermitted { get; }
        public string BundleAppKey { get; }
        public int InitialWidth { get; }
        public int InitialHeight { get; }
        public bool IsInitiallyMaximized { get; }
        public bool IsPopup { get; }
        public MagnetoWorkspaceDetails WorkspaceDetails { get; }
        public bool ApplyDefaultSizeOnLaunch { get; }
        public bool ApplyDefaultLayoutOnLaunch { get; }
    }
}
