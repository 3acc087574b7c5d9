/*
 * Builds the description of a single app launch from an app definition and the caller's launch
 * parameters. Caller-supplied values are preferred, and the app's own settings or fixed defaults
 * fill any gaps. Most properties are set once in the constructor. StartupToken, LocationName,
 * LocationUrl, SkipSplashScreen and AdditionalLaunchProgress have public setters, so later launch
 * code can change them. Concrete subclasses implement Accept, which lets visitors branch on the
 * message kind.
 */
using System;
using System.Collections.Generic;

using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    internal abstract class LaunchMessage : ILaunchMessage, IVisitable<ILaunchMessageVisitor>
    {
        private const string DefaultVersion = "1.0.0";
        private const string DefaultEntitlementDomainName = "AppMarket";

        public string Title { get; }
        public string Name { get; }
        public string AppKey { get; }
        public string AppInstanceId { get; }
        public string InteropAppInstanceId { get; }
        public virtual string AppVersion { get; }
        public int AppId { get; }
        public virtual bool IsSingleWindow { get; }
        public string LogDirectory { get; }
        public string OriginalLocationUrl { get; }
        public virtual ProgressType ProgressType { get; }
        public bool SkipAppTracking { get; }
        public bool SkipMisReporting { get; }
        public bool SkipTermsCheck { get; }
        public string DirectLinkAppParams { get; }
        public LaunchReferrer Referer { get; }
        public string RefererAppKey { get; }
        public string BackwardCompatibleRefererAppKey { get; }
        public ILaunchable Launchable { get; }
        public IPerformanceMonitor PerformanceMonitor { get; }
        public virtual bool CanRunWithoutWebSso { get; }
        public string EntitlementDomainName { get; }
        public bool LaunchInPreparedArea { get; }
        public bool NeedsActivation { get; }
        public IDictionary<string, string> Parameters { get; }
        public IDictionary<string, string> EnvironmentVariables { get; }

        public string StartupToken { get; set; }
        public string LocationName { get; set; }
        public string LocationUrl { get; set; }
        public bool SkipSplashScreen { get; set; }
        public IProgress<IProgressStatus> AdditionalLaunchProgress { get; set; }
        public bool SkipWaitingForUI { get; }
        public bool SkipAddingToolbarCommandLineArguments { get; }

        public abstract void Accept(ILaunchMessageVisitor visitor);

        internal LaunchMessage(IToolbarApp app, LaunchParameters parameters)
        {
            // The location is looked up once by the requested name and may be null, so each later
            // use guards it with ?. and falls back to an app default.
            var location = app.GetLocation(parameters.LocationName);

            Title = parameters.Title ?? app.DisplayName;
            Name = app.Name;
            AppKey = app.AppKey;
            // Example: an app with key "Foo" and no caller-supplied id gets "Foo-" followed by a
            // fresh GUID, so every such launch has a distinct instance id.
            AppInstanceId = parameters.AppInstanceId ?? $"{app.AppKey}-{Guid.NewGuid()}";
            InteropAppInstanceId = parameters.InteropAppInstanceId ?? UniqueId.Generate().ToString();
            AppVersion = app.Version ?? DefaultVersion;
            AppId = app.AppId;
            // && binds tighter than ||: SingleInstance always forces a single window, MultiInstance
            // overrides a single-window app, and any other mode follows the app setting.
            IsSingleWindow = app.IsSingleWindow && parameters.LaunchMode != LaunchMode.MultiInstance || parameters.LaunchMode == LaunchMode.SingleInstance;
            LogDirectory = app.LogDirectory;
            LocationName = location?.Name ?? app.DefaultLocationName;

            // OriginalLocationUrl keeps only an explicit URL, from the caller or the resolved
            // location. LocationUrl also falls back to the app's default location, so a null
            // OriginalLocationUrl means neither explicit source gave one.
            OriginalLocationUrl = parameters.LocationUrl ?? location?.Url;
            LocationUrl = OriginalLocationUrl ?? app.DefaultLocation?.Url;
            ProgressType = app.ProgressType;
            SkipAppTracking = app.SkipAppTracking;
            DirectLinkAppParams = parameters.DirectLinkParameters;
            Launchable = app;
            BackwardCompatibleRefererAppKey = parameters.BackwardCompatibleReferrerAppKey;
            CanRunWithoutWebSso = app.CanRunWithoutWebSso;

            // Both MIS reporting and the terms check are skipped exactly when the app is embedded.
            SkipMisReporting = app.IsEmbeddedApp;
            SkipTermsCheck = app.IsEmbeddedApp;
            // Either the app or the caller can suppress the splash screen, but neither can force
            // it back on here.
            SkipSplashScreen = app.SkipSplashScreen || parameters.SkipSplashScreen;

            // The property has no setter, so every instance reports this constant domain name.
            EntitlementDomainName = DefaultEntitlementDomainName;
            SkipWaitingForUI = parameters.SkipWaitingForUI;

            // This must run after the location is resolved, because the decision depends on what
            // kind of location was found.
            SkipAddingToolbarCommandLineArguments = ShouldSkipCommandLineArguments(app, parameters, location);

            // Parameters starts empty and is not filled from the launch parameters; launch code
            // adds entries to it later.
            Parameters = new Dictionary<string, string>();
            EnvironmentVariables = parameters.EnvironmentVariables.ToDictionary();

            PerformanceMonitor = new PerfMonitor();
            Referer = parameters.Referrer;
            RefererAppKey = parameters.ReferrerAppKey;
            LaunchInPreparedArea = parameters.LaunchInPreparedArea;
            NeedsActivation = parameters.NeedsActivation;
        }

        /// <summary>
        /// Order of precedence: an explicit caller request to skip wins. Next comes a package
        /// location's own setting. For a packaged app that supports custom locations and has a
        /// default package location, an editable resolved location uses that default's setting.
        /// Otherwise the arguments are added. Example: a PackageLocation whose
        /// SkipCommandLineParameters is false returns false, even if the app's default package
        /// location says true.
        /// </summary>
        private static bool ShouldSkipCommandLineArguments(IToolbarApp app,
                                                           LaunchParameters parameters,
                                                           AppLocation location)
        {
            if (parameters.SkipAddingToolbarCommandLineArguments)
            {
                return true;
            }

            if (location is PackageLocation packageLocation)
            {
                return packageLocation.SkipCommandLineParameters;
            }

            if (app is IPackagedApp packagedApp &&
                packagedApp.SupportCustomLocations &&
                packagedApp.DefaultPackageLocation != null &&
                location != null &&
                location.IsEditable)
            {
                return packagedApp.DefaultPackageLocation.SkipCommandLineParameters;
            }

            return false;
        }
    }
}
