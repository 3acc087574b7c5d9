using System;
using System.Collections.Generic;
using System.Linq;

using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Applications.Contracts
{
	/// <summary>
	/// Options for one app launch. Only Referrer is required, and every other option has a default.
	/// </summary>
	public sealed class LaunchParameters
	{
		/// <summary>
		/// A single shared instance that carries LaunchReferrer.AutoLaunch and the defaults for every
		/// other option.
		/// </summary>
		public static readonly LaunchParameters AutoLaunch = new LaunchParameters(LaunchReferrer.AutoLaunch);

		/// <param name="appInstanceId">
		/// The optional GUID used by Toolbar to idenity
		/// this running instance of an app. This parameter allows us to create an association betweeen this
		/// id and the app location url.
		/// </param>
		/// <param name="interopAppInstanceId">
		/// The optional GUID used by Interop library to team an application interop group.
		/// </param>
		/// <param name="referrerAppKey">This parameter allows us to obtain more insight into how this app has been launched.</param>
        /// <param name="backwardCompatibleReferrerAppKey">
        ///     Temporary argument that is needed to handle an invalid referrer name used by the ClearSky IDS 
        ///     or In-session Launcher embedded in Magneto.
        /// </param>
        /// <param name="directLinkParameters">Additional parameters when launching an app via direct config link.</param>
        public LaunchParameters(
            LaunchReferrer referrer,
            string referrerAppKey = null,
            string locationName = null,
            string locationUrl = null,
            string directLinkParameters = null,
            LaunchMode? launchMode = null,
            string appInstanceId = null,
            string interopAppInstanceId = null,
            IDictionary<string, string> environmentVariables = null,
            bool skipWaitingForUI = false,
            bool launchInPreparedArea = false,
            string providedInnerLayout = null,
            bool needsActivation = true,
            bool skipSplashScreen = false,
            IProgress<IProgressStatus> additionalLaunchProgress = null,
            string workingDir = null,
            bool skipAddingToolbarCommandLineArguments = false,
            bool skipPopupSetting = false,
            bool isTopmost = false,
            string backwardCompatibleReferrerAppKey = null,
            int? width = null,
            int? height = null,
            string title = null)
        {
            this.Referrer = referrer;
            this.SkipAddingToolbarCommandLineArguments = skipAddingToolbarCommandLineArguments;
            this.BackwardCompatibleReferrerAppKey = backwardCompatibleReferrerAppKey;
            this.ReferrerAppKey = referrerAppKey;
            this.LocationName = locationName;
            this.LocationUrl = locationUrl;
            this.DirectLinkParameters = directLinkParameters;
			this.LaunchMode = launchMode;
            this.AppInstanceId = appInstanceId;
            this.InteropAppInstanceId = interopAppInstanceId;
            this.SkipWaitingForUI = skipWaitingForUI;
            this.LaunchInPreparedArea = launchInPreparedArea;
            this.ProvidedInnerLayout = providedInnerLayout;
            // A null argument becomes an empty dictionary, so EnvironmentVariables is never null
            // and ToString can enumerate it.
            this.EnvironmentVariables = environmentVariables?.ToDictionary() ?? new Dictionary<string, string>();
            this.NeedsActivation = needsActivation;
            this.SkipSplashScreen = skipSplashScreen;
            this.AdditionalLaunchProgress = additionalLaunchProgress;
            this.WorkingDir = workingDir;
            this.SkipPopupSetting = skipPopupSetting;
            this.IsTopmost = isTopmost;
            this.Width = width;
            this.Height = height;
            this.Title = title;
        }

        public LaunchReferrer Referrer { get; }
        public string ReferrerAppKey { get; }

        public string BackwardCompatibleReferrerAppKey { get; }

        public string AppInstanceId { get; }
        public string InteropAppInstanceId { get; }
        public string LocationName { get; }
        public string LocationUrl { get; }
        public string DirectLinkParameters { get; }
		public LaunchMode? LaunchMode { get; }
        public IDictionary<string, string> EnvironmentVariables { get; }
        public bool SkipWaitingForUI { get; }
        public bool LaunchInPreparedArea { get; }

        public string ProvidedInnerLayout { get; }

        public bool NeedsActivation { get; }

        public bool SkipSplashScreen { get; }

        public IProgress<IProgressStatus> AdditionalLaunchProgress { get; }

        public string WorkingDir { get; }

        public bool SkipAddingToolbarCommandLineArguments { get; }

        public bool SkipPopupSetting { get; }

        public bool IsTopmost { get; }

        public int? Width { get; }
        public int? Height { get; }
        public string Title { get; }

        /// <summary>
        /// Only the listed options appear in the text. Environment variable values go through
        /// Sanitize before they are written, while their keys are written as they are.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Referrer)}: {Referrer}, " +
                $"{nameof(ReferrerAppKey)}: {ReferrerAppKey}, " +
                $"{nameof(AppInstanceId)}: {AppInstanceId}, " +
                $"InteropAppInstanceId: {InteropAppInstanceId}, " +
                $"LocationName: {LocationName}, " +
                $"LocationUrl: {LocationUrl}, " +
                $"DirectLinkParameters: {DirectLinkParameters}, " +
                $"{nameof(LaunchMode)}: {LaunchMode}, " +
                $"EnvironmentVariables: {{ " + string.Join(", ", EnvironmentVariables.Select(p => "{ " + p.Key + ", " + Sanitize(p.Key, p.Value) + " }")) + " }, " +
                $"{nameof(SkipWaitingForUI)}: {SkipWaitingForUI}, " +
                $"{nameof(SkipPopupSetting)}: {SkipPopupSetting}, " +
                $"{nameof(Width)}: {Width}, " +
                $"{nameof(Height)}: {Height}, " +
                $"{nameof(IsTopmost)}: {IsTopmost}, " +
                $"{nameof(Title)}: {Title}";
        }

        /// <summary>
        /// A key that contains "password" in any letter case is masked, for example "DB_Password"
        /// gives "&lt;hidden&gt;". PLEXUS_CERTIFICATE_PATH is masked only on an exact,
        /// case-sensitive match. A null key falls through and its value is returned unchanged.
        /// </summary>
        private string Sanitize(string argKey, string argValue)
        {
            if (argKey != null && 
                argKey.ToLower().Contains("password"))
            {
                return "<hidden>";
            }

            if (argKey == "PLEXUS_CERTIFICATE_PATH")
            {
                return "<hidden>";
            }

            return argValue;
        }
    }
}
