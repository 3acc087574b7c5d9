/*
 * Builds the key/value launch parameters that the toolbar passes to a launched app, and turns
 * proxy settings into the older abprof/http-style proxy keys. The public entry points all funnel
 * into the overload taking explicit values. That overload fills a fixed base set of keys, adds
 * keys that depend on the app key, theme, feature flags and Magneto settings, then picks proxy
 * settings. It hands the same dictionary to the legacy appender and then to the newer one. Every
 * key is added with Dictionary.Add, so a key added twice by any of these steps throws
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.CommandLine;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.CommandLine
{
	internal class CommandLineParametersProvider : ICommandLineParametersProvider
	{
		private readonly IToolbarContext _toolbarContext;

		private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;

		private readonly ISynapseSettings _synapseSettings;

		private readonly IPathService _pathService;

		private readonly IProxyParametersAppender _proxyParametersAppender;

		private readonly ILegacyProxyParametersAppender _legacyProxyParametersAppender;

		private readonly IMagnetoSettingsProvider _magnetoSettingsProvider;

		private readonly IThemeTypeService _themeTypeService;

		private readonly IProxySettingsProvider _proxySettingsProvider;

		private readonly IBrowserProxySettingsProvider _browserProxySettingsProvider;

		private readonly IDefaultMagnetoWorkspaceIdProvider _defaultMagnetoWorkspaceIdProvider;

		private readonly IRememberedLayoutSettingProvider _rememberedLayoutSettingProvider;

		private readonly INetworkSpecificProvider _networkSpecificProvider;

		private readonly IFeatureFlagManager _featureFlagManager;

		private readonly IIdentityProviderSelector _identityProviderSelector;

		public CommandLineParametersProvider(IToolbarContext toolbarContext, IToolbarDirectoriesProvider toolbarDirectoriesProvider, ISynapseSettings synapseSettings, IPathService pathService, IProxyParametersAppender proxyParametersAppender, ILegacyProxyParametersAppender legacyProxyParametersAppender, IMagnetoSettingsProvider magnetoSettingsProvider, IThemeTypeService themeTypeService, IProxySettingsProvider proxySettingsProvider, IBrowserProxySettingsProvider browserProxySettingsProvider, IDefaultMagnetoWorkspaceIdProvider defaultMagnetoWorkspaceIdProvider, IRememberedLayoutSettingProvider rememberedLayoutSettingProvider, INetworkSpecificProvider networkSpecificProvider, IFeatureFlagManager featureFlagManager, IIdentityProviderSelector identityProviderSelector)
		{
			_toolbarContext = toolbarContext;
			_toolbarDirectoriesProvider = toolbarDirectoriesProvider;
			_synapseSettings = synapseSettings;
			_pathService = pathService;
			_proxyParametersAppender = proxyParametersAppender;
			_legacyProxyParametersAppender = legacyProxyParametersAppender;
			_magnetoSettingsProvider = magnetoSettingsProvider;
			_themeTypeService = themeTypeService;
			_proxySettingsProvider = proxySettingsProvider;
			_browserProxySettingsProvider = browserProxySettingsProvider;
			_defaultMagnetoWorkspaceIdProvider = defaultMagnetoWorkspaceIdProvider;
			_rememberedLayoutSettingProvider = rememberedLayoutSettingProvider;
			_networkSpecificProvider = networkSpecificProvider;
			_featureFlagManager = featureFlagManager;
			_identityProviderSelector = identityProviderSelector;
		}

		/// <summary>
		/// Returns an empty dictionary without any async work when the message asks to skip toolbar
		/// arguments; otherwise it builds from the message with its own log directory and no
		/// explicit user name.
		/// </summary>
		public Task<Dictionary<string, string>> CreateLaunchParameters(ILaunchMessage launchMessage)
		{
			if (!launchMessage.SkipAddingToolbarCommandLineArguments)
			{
				return CreateLaunchParameters(launchMessage, launchMessage.LogDirectory, null);
			}
			return Task.FromResult(new Dictionary<string, string>());
		}

		/// <summary>
		/// A null userName falls back to the session login, then to an empty string. A null
		/// logDirectory falls back to the per-app log directory for appKey. The user name is
		/// uppercased for abprof.username but passed as given to the app data directory lookup.
		/// </summary>
		public async Task<Dictionary<string, string>> CreateLaunchParameters(string appKey, AppType appType, string appInstanceId, string appLocationUrl = null, string logDirectory = null, string userName = null, DateTimeOffset? lastLoginTime = null, string appVersion = null, LaunchReferrer launchReferrer = LaunchReferrer.Toolbar)
		{
			userName = userName ?? _toolbarContext.Session?.UserLogin ?? string.Empty;
			logDirectory = logDirectory ?? _toolbarDirectoriesProvider.GetAppLogDirectory(appKey);
			// Only a Java app with a non-empty location URL uses its own address for proxy
			// resolution; every other app resolves against the toolbar server. A relative or
			// malformed URL throws UriFormatException here.
			Uri locationUri = ((appType == AppType.Java && !string.IsNullOrEmpty(appLocationUrl)) ? new Uri(appLocationUrl, UriKind.Absolute) : _toolbarContext.Location.ToolbarServerUri);
			// The identity provider, flags and Magneto values are awaited one after another, so
			// parameter order and latency follow this sequence.
			IdentityProviderType identityProvider = await _identityProviderSelector.GetIdentityProvider();
			Dictionary<string, string> parameters = new Dictionary<string, string>
			{
				{
					"toolbar.identityProvider",
					identityProvider.ToString()
				},
				{
					"abprof.username",
					userName.ToUpperInvariant()
				},
				{
					"abprof.log_dir",
					logDirectory
				},
				{
					"abprof.download_url",
					_toolbarContext.Location.ToolbarServerUri.ToString()
				},
				{
					"abprof.websso_cookie.present",
					"true"
				},
				{
					"abprof.tc_accepted",
					"true"
				},
				{
					"toolbar.environment",
					_toolbarContext.ConnectedLocation.EnvironmentNameWithoutIntExtSuffix
				},
				{
					"toolbar.location",
					_toolbarContext.ConnectedLocation.Region
				},
				{
					"toolbar.isInternal",
					_toolbarContext.Location.Environment.IsInternal ? "true" : "false"
				},
				{
					"toolbar.isSecondaryAccount",
					_toolbarContext.IsNgLiteInstance ? "true" : "false"
				},
				{
					"toolbar.appDataDirectory",
					_toolbarDirectoriesProvider.GetAppDataDirectory(userName, appKey)
				},
				{
					"toolbar.uriSchemaName",
					_toolbarContext.Location.Environment.UriSchemaName
				},
				{
					"toolbar.appInstanceId",
					appInstanceId
				},
				{
					"synapse.appInstanceId",
					appInstanceId
				},
				{
					"synapse.endpoint",
					_synapseSettings.SynapseEndpoint
				},
				{
					"toolbar.appKey",
					appKey
				},
				{
					"toolbar.appVersion",
					appVersion ?? string.Empty
				},
				{
					"toolbar.launchReferrer",
					launchReferrer.ToString()
				}
			};
			// Only the app keyed exactly "ChromiumHost" gets network-specific settings; the
			// comparison is ordinal and case-sensitive.
			if (appKey == "ChromiumHost")
			{
				string networkSpecificSettings = await _networkSpecificProvider.GetNetworkSpecificSettings();
				parameters.Add("toolbar.networkspecific", networkSpecificSettings);
			}
			bool forceSoftwareRendering = await _featureFlagManager.GetFlagValueAsync("toolbar.force_software_rendering", defaultValue: false);
			// Software rendering is requested when the Aero theme is not in use or the feature
			// flag forces it; otherwise the key is left out rather than set to false.
			if (!_themeTypeService.IsAeroThemeUsed() || forceSoftwareRendering)
			{
				parameters.Add("softwareRendering", "true");
			}
			// All Magneto-related keys are emitted only when multi-process tabs are enabled; with
			// them disabled, none of these keys appear.
			if (!(await _magnetoSettingsProvider.AreMultiProcessTabsDisabled()))
			{
				parameters.Add("magneto.hostId", _magnetoSettingsProvider.GetMagnetoHostId());
				// The setting is inverted: hiding the running-windows group yields "false".
				parameters.Add("toolbar.showRunningWindows", _magnetoSettingsProvider.GetMagnetoHideRunningWindowsGroup() ? "false" : "true");
				// bool.ToString gives "True"/"False", unlike the lowercase literals used for other
				// flags.
				parameters.Add("toolbar.isMagnetoAutomationEnabled", _magnetoSettingsProvider.GetIsAutomationEnabled().ToString());
				parameters.Add("toolbar.isMagnetoSupportLegacyWindowOpenSupported", _magnetoSettingsProvider.GetIsLegacyAppsDebugEnabled().ToString());
				TimeSpan? magnetoIPCSendTimeout = _magnetoSettingsProvider.GetMagnetoIPCSendTimeout();
				if (magnetoIPCSendTimeout.HasValue)
				{
					// Seconds are written with the invariant culture, so a 2.5-second timeout
					// becomes "2.5", never "2,5".
					parameters.Add("magneto.sendTimeout", magnetoIPCSendTimeout.Value.TotalSeconds.ToString(CultureInfo.InvariantCulture));
				}
				DockManagerMode dockManagerMode = await _magnetoSettingsProvider.GetDockManagerMode();
				parameters.Add("magneto.remoteDockManagerMode", dockManagerMode.ToString());
				parameters.Add("magnetismEnabled", (await _magnetoSettingsProvider.IsMagnetismEnabled()).ToString());
				UiKey defaultWorkspaceId = await _defaultMagnetoWorkspaceIdProvider.GetDefaultWorkspaceId();
				parameters.Add("magneto.defaultWorkspaceId", defaultWorkspaceId.ToString());
				LayoutChoice layoutChoice = await _rememberedLayoutSettingProvider.GetLayoutChoice();
				parameters.Add("toolbar.initialLayoutChoice", layoutChoice.ToString());
				DontAskExitChoice dontAskExitChoice = await _rememberedLayoutSettingProvider.GetDontAskExitChoice();
				parameters.Add("toolbar.initialDontAskExitChoice", dontAskExitChoice.ToString());
				bool gesturesEnabled = await _featureFlagManager.GetFlagValueAsync("toolbar.magneto.gestures_enabled", defaultValue: false);
				parameters.Add("enableGestures", gesturesEnabled.ToString());
				bool avalonDockHookEnabled = await _featureFlagManager.GetFlagValueAsync("toolbar.magneto.wh_cbt_hook_enabled", defaultValue: true);
				parameters.Add("enableAvalonDockHook", avalonDockHookEnabled.ToString());
				// The flag disables the feature, so its value is negated: flag false (the default)
				// gives "True".
				bool topmostNavigationEnabled = !await _featureFlagManager.GetFlagValueAsync("toolbar.disable_launchapps_for_topmost_windows", defaultValue: false);
				parameters.Add("toolbar.isTopmostNavigationEnabled", topmostNavigationEnabled.ToString());
			}
			// This key is independent of the multi-process-tabs check above.
			if (_magnetoSettingsProvider.EnableWADKMetadataValidation)
			{
				parameters.Add("wadk.validator", "true");
			}
			if (!_toolbarContext.AuthenticatedWithSaml)
			{
				parameters.Add("toolbar.noSaml", "true");
			}
			if (lastLoginTime.HasValue)
			{
				// The "u" pattern writes a universal sortable timestamp ending in "Z".
				parameters.Add("toolbar.lastLogin", lastLoginTime.Value.ToString("u"));
			}
			// Web apps and the three named hosts take the browser proxy settings; every
			// other app takes the general ones.
			ProxySettings proxySettings = ((appType == AppType.Web || appKey == "Pandora" || appKey == "ElectronNotifier" || appKey == "ChromiumHost") ? _browserProxySettingsProvider.ProxySettings : _proxySettingsProvider.ProxySettings);
			// The legacy appender runs first, then the newer one; both write into the same
			// dictionary, so their key sets must not overlap.
			_legacyProxyParametersAppender.AppendParameters(proxySettings, appType, locationUri, parameters);
			_proxyParametersAppender.AppendParameters(proxySettings, appType, locationUri, parameters);
			return parameters;
		}

		/// <summary>
		/// Shared by both message-based entry points. It maps the message's fields onto the
		/// explicit overload and throws if the message is null.
		/// </summary>
		private Task<Dictionary<string, string>> CreateLaunchParameters(ILaunchMessage launchMessage, string logDirectory, string userName)
		{
			Argument.RequireNotNull(launchMessage, "launchMessage");
			return CreateLaunchParameters(launchMessage.AppKey, launchMessage.Launchable.Type, launchMessage.AppInstanceId, launchMessage.LocationUrl, logDirectory, userName, launchMessage.Launchable.LastLoginTime, launchMessage.AppVersion, launchMessage.Referer);
		}

		/// <summary>
		/// Unlike the public single-argument overload, this never checks
		/// SkipAddingToolbarCommandLineArguments. Because the user name is explicit, the session
		/// login is not used. The log directory is the message's directory plus "-" and the escaped
		/// user name, e.g. "...\App" with user "user1" becomes "...\App-user1".
		/// </summary>
		public async Task<Dictionary<string, string>> CreateNGLiteLaunchParameters(ILaunchMessage launchMessage, string userName)
		{
			Argument.RequireNotNull(userName, "userName");
			string logDirectory = launchMessage.LogDirectory + "-" + _pathService.EscapePathPart(userName);
			Dictionary<string, string> parameters = await CreateLaunchParameters(launchMessage, logDirectory, userName);
			// The extra log directory is looked up under a synthetic app key such as "Lite-user1".
			string appKey = "Lite-" + userName;
			parameters.Add("ngl.logDirectory", _toolbarDirectoriesProvider.GetAppLogDirectory(appKey));
			return parameters;
		}
	}
	/// <summary>
	/// Emits proxy settings as the abprof.* and http(s).proxy* keys; None adds nothing, and any
	/// unrecognised settings type throws NotSupportedException.
	/// </summary>
	internal class LegacyProxyParametersAppender : ILegacyProxyParametersAppender, ICommandLineParametersAppender
	{
		private readonly ISystemProxyResolver _systemProxyResolver;

		public LegacyProxyParametersAppender(ISystemProxyResolver systemProxyResolver)
		{
			_systemProxyResolver = systemProxyResolver;
		}

		public void AppendParameters(ProxySettings proxySettings, AppType appType, Uri locationUri, IDictionary<string, string> dictionary)
		{
			switch (proxySettings.Type)
			{
			case ProxySettingsType.System:
			{
				// Exe apps never receive the autodetect hint; every other app type does.
				if (appType != AppType.Exe)
				{
					dictionary.Add("abprof.proxyAutodetect", "true");
				}
				// Resolver exceptions are not caught here, so they propagate out of the
				// launch-parameter build.
				Uri uri = _systemProxyResolver.ResolveSystemProxy(locationUri);
				// A resolved proxy equal to the location URI means no proxy applies, so no address
				// is added. A null result passes this check and is then skipped inside
				// AddProxyAddress.
				if (!(uri != locationUri))
				{
					break;
				}
				AddProxyAddress(dictionary, uri);
				break;
			}
			case ProxySettingsType.Manual:
			{
				// A null manual address adds no host or port, but credentials are still written
				// below if present.
				AddProxyAddress(dictionary, proxySettings.Details.Address);
				NetworkCredential credential = proxySettings.Details.Credential;
				if (credential == null)
				{
					break;
				}
				dictionary.Add("abprof.proxyUsername", credential.UserName);
				dictionary.Add("abprof.proxyPassword", credential.Password);
				dictionary.Add("http.auth.ntlm.domain", credential.Domain);
				break;
			}
			default:
				throw new NotSupportedException("Proxy settings type " + proxySettings.Type.ToString() + " not supported");
			case ProxySettingsType.None:
				break;
			}
		}

		private static void AddProxyAddress(IDictionary<string, string> dictionary, Uri proxyAddress)
		{
			if (proxyAddress == null)
			{
				return;
			}
			string host = proxyAddress.Host;
			string port = proxyAddress.Port.ToString(CultureInfo.InvariantCulture);
			dictionary.Add("http.proxyHost", host);
			dictionary.Add("http.proxyPort", port);
			dictionary.Add("https.proxyHost", host);
			dictionary.Add("https.proxyPort", port);
		}
	}
}
