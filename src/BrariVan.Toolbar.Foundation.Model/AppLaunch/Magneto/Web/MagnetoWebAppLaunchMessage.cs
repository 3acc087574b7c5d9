/*
 * Turns a plain web launch message into its Magneto form by pairing it with a rebuilt copy of the
 * Magneto launch details. The constructor fixes size and popup state once through
 * ConvertLaunchDetails, while the pass-through properties read the wrapped message on every
 * access, so later changes to that message show through here. LocationName, LocationUrl,
 * StartupToken and AdditionalLaunchProgress write straight into the wrapped message. The rebuilt
 * popup flag then drives SkipSplashScreen and SkipAreaPreparation, and Accept hands the message to
 * a launch visitor.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Instrumentation;
using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    /// <summary>
    /// Wraps a web launch message and adds Magneto layout, popup and size settings; most members
    /// pass through to the original message, and setters write into it.
    /// </summary>
    internal sealed class MagnetoWebAppLaunchMessage : IMagnetoWebAppLaunchMessage
    {
        /// <summary>
        /// A null magnetoAppLaunchDetails throws in ConvertLaunchDetails during construction,
        /// whereas a null webAppLaunchMessage only fails later, when a forwarding member is read.
        /// </summary>
        public MagnetoWebAppLaunchMessage(
            IWebAppLaunchMessage webAppLaunchMessage,
            IMagnetoAppLaunchDetails magnetoAppLaunchDetails,
            string providedInnerLayout,
            bool skipPopupSetting,
            bool isTopmost = false,
            int? width = null,
            int? height = null)
        {
            OriginalLaunchMessage = webAppLaunchMessage;
            // Built once here, so Width/Height and the popup override are fixed at construction.
            MagnetoAppLaunchDetails = ConvertLaunchDetails(magnetoAppLaunchDetails, skipPopupSetting, width, height);
            ProvidedInnerLayout = providedInnerLayout;
            // Kept as given for callers, even though its effect is already folded into
            // MagnetoAppLaunchDetails.IsPopup.
            SkipPopupSetting = skipPopupSetting;
            IsTopmost = isTopmost;
        }

        /// <summary>
        /// Returns a new details object rather than changing the one passed in; every field except
        /// width, height and the popup flag is copied unchanged.
        /// </summary>
        private static IMagnetoAppLaunchDetails ConvertLaunchDetails(IMagnetoAppLaunchDetails magnetoAppLaunchDetails, bool skipPopupSetting, int? width, int? height)
        {
            // Both sizes must be given for either to take effect; width 800 with null height falls
            // back to both initial sizes.
            if (width == null || height == null)
            {
                width = magnetoAppLaunchDetails.InitialWidth;
                height = magnetoAppLaunchDetails.InitialHeight;
            }

            // Example: width 1024 and height 768 are used as given. IsPopup true with
            // skipPopupSetting true gives a non-popup launch, and IsPopup false stays false
            // whatever skipPopupSetting says.
            return new MagnetoAppLaunchDetails(magnetoAppLaunchDetails.InitialEntryPointKey,
                                               magnetoAppLaunchDetails.BundleAppKey,
                                               width.Value,
                                               height.Value,
                                               magnetoAppLaunchDetails.IsInitiallyMaximized,
                                               isPopup: magnetoAppLaunchDetails.IsPopup && !skipPopupSetting,
                                               magnetoAppLaunchDetails.ApplyDefaultSizeOnLaunch,
                                               magnetoAppLaunchDetails.ApplyDefaultLayoutOnLaunch,
                                               magnetoAppLaunchDetails.WorkspaceDetails,
                                               magnetoAppLaunchDetails.IsBeforeUnloadPermitted);
        }

        public bool IsTopmost { get; }
        public IWebAppLaunchMessage OriginalLaunchMessage { get; }
        public IMagnetoAppLaunchDetails MagnetoAppLaunchDetails { get; }
        public string ProvidedInnerLayout { get; }
        public bool SkipPopupSetting { get; }
        /// <summary>
        /// Constant for this type, whatever progress type the wrapped message reports.
        /// </summary>
        public ProgressType ProgressType => ProgressType.DesktopShellWebAppLaunch;

        public void Accept(ILaunchMessageVisitor visitor)
        {
            // Passing this with its own static type lets the compiler pick the visitor overload
            // for Magneto web launches rather than the one for plain web launches.
            visitor.Visit(this);
        }

        /// <summary>
        /// Non-popup launches never show a splash screen; popups follow the original message's
        /// choice. The setter discards any value.
        /// </summary>
        public bool SkipSplashScreen
        {
            // Reads the rebuilt popup flag, so skipPopupSetting true also means no splash.
            // Example: IsPopup false gives true; IsPopup true with the original set to false gives
            // false.
            get { return !MagnetoAppLaunchDetails.IsPopup || OriginalLaunchMessage.SkipSplashScreen; }
            set { }
        }

        public IWebApp WebApp => OriginalLaunchMessage.WebApp;

        public bool IsSingleWindow => OriginalLaunchMessage.IsSingleWindow;

        /// <summary>
        /// Hands back the wrapped message's own dictionary, so entries added through this wrapper
        /// also change the original's parameters.
        /// </summary>
        public IDictionary<string, string> Parameters => OriginalLaunchMessage.Parameters;

        public IDictionary<string, string> EnvironmentVariables => OriginalLaunchMessage.EnvironmentVariables;

        /// <summary>
        /// Writes go to the wrapped message, so changes are shared with anyone holding the
        /// original.
        /// </summary>
        public string StartupToken
        {
            get { return OriginalLaunchMessage.StartupToken; }
            set { OriginalLaunchMessage.StartupToken = value; }
        }

        public string Title => OriginalLaunchMessage.Title;
        public string Name => OriginalLaunchMessage.Name;
        public string AppKey => OriginalLaunchMessage.AppKey;
        public string AppInstanceId => OriginalLaunchMessage.AppInstanceId;
        public string InteropAppInstanceId => OriginalLaunchMessage.InteropAppInstanceId;
        public string AppVersion => OriginalLaunchMessage.AppVersion;
        public int AppId => OriginalLaunchMessage.AppId;
        public string LogDirectory => OriginalLaunchMessage.LogDirectory;
        public string LocationName
        {
            get { return OriginalLaunchMessage.LocationName; }
            // Shares the stored value with the wrapped message, so a read through either object
            // sees the last write made through both.
            set { OriginalLaunchMessage.LocationName = value; }
        }
        public string OriginalLocationUrl => OriginalLaunchMessage.OriginalLocationUrl;
        public string LocationUrl
        {
            get { return OriginalLaunchMessage.LocationUrl; }
            // Only the current URL is writable; OriginalLocationUrl stays read-only and forwards
            // to the wrapped message, so the starting URL can still be read after LocationUrl is
            // changed.
            set { OriginalLaunchMessage.LocationUrl = value; }
        }

        public bool IsMultiConfigApp => OriginalLaunchMessage.IsMultiConfigApp;
        public bool SkipAppTracking => OriginalLaunchMessage.SkipAppTracking;
        public bool SkipMisReporting => OriginalLaunchMessage.SkipMisReporting;
        public bool SkipTermsCheck => OriginalLaunchMessage.SkipTermsCheck;
        public string DirectLinkAppParams => OriginalLaunchMessage.DirectLinkAppParams;
        public LaunchReferrer Referer => OriginalLaunchMessage.Referer;
        public string RefererAppKey => OriginalLaunchMessage.RefererAppKey;
        public ILaunchable Launchable => OriginalLaunchMessage.Launchable;
        public IPerformanceMonitor PerformanceMonitor => OriginalLaunchMessage.PerformanceMonitor;
        public bool CanRunWithoutWebSso => OriginalLaunchMessage.CanRunWithoutWebSso;
        public string EntitlementDomainName => OriginalLaunchMessage.EntitlementDomainName;
        public IProgress<IProgressStatus> AdditionalLaunchProgress
        {
            get { return OriginalLaunchMessage.AdditionalLaunchProgress; }
            // Replacing the progress sink here replaces it on the wrapped message too, so every
            // holder reports to the newest sink.
            set { OriginalLaunchMessage.AdditionalLaunchProgress = value; }
        }

        public bool SkipWaitingForUI => OriginalLaunchMessage.SkipWaitingForUI;
        public bool SkipAddingToolbarCommandLineArguments => OriginalLaunchMessage.SkipAddingToolbarCommandLineArguments;
        public bool LaunchInPreparedArea => OriginalLaunchMessage.LaunchInPreparedArea;
        public bool NeedsActivation => OriginalLaunchMessage.NeedsActivation;
        public string BackwardCompatibleRefererAppKey => OriginalLaunchMessage.BackwardCompatibleRefererAppKey;
        public IWebAppLaunchDetails WebAppDetails => OriginalLaunchMessage.WebAppDetails;

        /// <summary>
        /// Popups are not placed in a prepared area, so area preparation is skipped for them as
        /// well as for launches already in one.
        /// </summary>
        public bool SkipAreaPreparation()
        {
            // Example: LaunchInPreparedArea false and a popup gives true; a non-popup launch
            // outside a prepared area gives false, and only that case goes through area
            // preparation.
            return OriginalLaunchMessage.LaunchInPreparedArea || MagnetoAppLaunchDetails.IsPopup;
        }
    }
}
