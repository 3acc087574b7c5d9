/*
 * Exposes the toolbar's startup switches as typed properties, read from two sources: the process
 * command line and the toolbarParams query value of a UriAction link passed on that command line.
 * The constructor builds both parsers once, and every getter re-reads them on each call; only
 * Location is cached. The private helpers merge the two sources. A switch counts as present if
 * either source has it, and a value is taken from the link first and from the command line second.
 * Getters that call _parser directly ignore the link entirely, and values that fail to parse
 * become null or a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.Proxy;

using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Configuration
{
    [ManualRegistration]
    public class CommandLineArguments : ICommandLineArguments
    {
        /// <summary>
        /// Query key inside the UriAction link whose value carries toolbar switches; the link's
        /// other query keys are not read here.
        /// </summary>
        private const string UriActionToolbarParamsArgumentName = "toolbarParams";

        private readonly CommandLineArgumentParser _parser;
        /// <summary>
        /// Holds the switches taken from the UriAction link. It is never null once the constructor
        /// ends, because it falls back to QueryArgumentParser.Empty, so the helpers below call it
        /// without checks.
        /// </summary>
        private readonly QueryArgumentParser _uriActionQueryParser;

        /// <summary>
        /// Cache for Location; it stays null or empty until a read succeeds.
        /// </summary>
        private string _location;

        /// <summary>
        /// Skip(1) drops the first element of Environment.GetCommandLineArgs, which is the program
        /// path, so only the real arguments reach the parser.
        /// </summary>
        public CommandLineArguments()
            : this(Environment.GetCommandLineArgs().Skip(1))
        {}

        public CommandLineArguments(IEnumerable<string> commandLineArgs)
        {
            // The sequence is copied into an array once, so a lazy or one-shot enumerable is
            // enumerated only here.
            _parser = new CommandLineArgumentParser(commandLineArgs.ToArray());

            // The link itself is looked up on the real command line only, so it cannot be nested
            // inside another link's toolbarParams.
            var uriActionString = _parser.GetCommandLineArgumentValue("UriAction");
            if (!string.IsNullOrEmpty(uriActionString))
            {
                // Any exception, such as a string that is not an absolute URI or a failure in
                // QueryArgumentParser, is logged and swallowed. The field then stays unset, and
                // startup goes on with command-line switches alone.
                try
                {
                    var uriAction = new Uri(uriActionString);
                    // ParseQueryString decodes percent-escapes, so the toolbarParams value reaches
                    // QueryArgumentParser already decoded.
                    var nameValueCollection = HttpUtility.ParseQueryString(uriAction.Query);
                    _uriActionQueryParser = new QueryArgumentParser(nameValueCollection[UriActionToolbarParamsArgumentName]);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("Exception while parsing Toolbar parameters from uri action {0}", ex, uriActionString);
                }
            }

            // A readonly field may be assigned again inside the constructor. This line covers both
            // the case with no link and the caught exception.
            _uriActionQueryParser = _uriActionQueryParser ?? QueryArgumentParser.Empty;
        }

        public bool EnableSimulator
        {
            get { return CommandLineArgumentExists("Simulator"); }
        }

        public string AppsLocationOverride
        {
            get { return GetCommandLineArgumentValue("AppsLocationOverride"); }
        }

        public bool EnableMagnetoAutomation
        {
            get { return CommandLineArgumentExists("MagnetoAutomationEnabled"); }
        }

        public bool EnableMagnetoLegacyAppDebug
        {
            get { return CommandLineArgumentExists("MagnetoEnableLegacyAppDebug"); }
        }

        public int? MinimumDiskSpaceInGb
        {
            get { return GetIntCommandLineArgumentValue("MinimumDiskSpaceInGB"); }
        }

        public int? MagnetoAutomationPort
        {
            get { return GetIntCommandLineArgumentValue("MagnetoAutomationPort"); }
        }

        public bool DisableFaultTolerance
        {
            get { return CommandLineArgumentExists("DisableFaultTolerance"); }
        }

        /// <summary>
        /// Inverted flag: Synapse stays on unless DisableSynapse appears in either source.
        /// </summary>
        public bool EnableSynapse
        {
            get { return !CommandLineArgumentExists("DisableSynapse"); }
        }

        public bool UseSynapseEventSource
        {
            get { return CommandLineArgumentExists("SynapseEventSource"); }
        }
       
        public bool UseLocalSynapseMetadata
        {
            get { return CommandLineArgumentExists("UseLocalSynapseMetadata"); }
        }

        public string SynapseEndpoint
        {
            get { return GetCommandLineArgumentValue("SynapseEndpoint"); }
        }

        /// <summary>
        /// The key read is EnableApplicationsMigration, and its value is returned as a string, not
        /// a flag.
        /// </summary>
        public string EnableApplicationsMigrationName
       {
            get { return GetCommandLineArgumentValue("EnableApplicationsMigration");  }
       }

        /// <summary>
        /// Starts from 300000 and keeps that value when the switch is absent, logging that it was
        /// not provided. When the switch is present in either source, its merged value is parsed as
        /// an int. The chosen value is logged on every get.
        /// </summary>
        public int SynapseDefaultActionTimeout
        {
            get
            {
                const int synapseDefaultActionTimeOutValue = 300000;
                
                int timeout = synapseDefaultActionTimeOutValue;
                if (!CommandLineArgumentExists("SynapseActionTimeout"))
                {
                    Log.Info("Synapse action timeout is not provided");
                }
                else if (!int.TryParse(GetCommandLineArgumentValue("SynapseActionTimeout"), out timeout))
                {
                    Log.Error("Failed to parse Synapse action timeout");
                }

                // The lambda overload defers building the message until Common.Logging knows the
                // info level is enabled.
                Log.Info(m => m("Synapse action timeout is set to - {0}", timeout));
                return timeout;
            }        
        
        }

        /// <summary>
        /// Converts seconds to a TimeSpan through GetTimeSpanFromSeconds; an absent or unparsable
        /// value gives null.
        /// </summary>
        public TimeSpan? SessionExpirationTime
        {
            get { return GetTimeSpanFromSeconds("ExpireSession"); }
        }

        public TimeSpan? CutOffAfter
        {
            get { return GetTimeSpanFromSeconds("CutOffAfter"); }
        }

        public string CutOffSchedule
        {
            get { return GetCommandLineArgumentValue("CutOffSchedule"); }
        }

        public bool DisableIWA
        {
            // IWA is also reported as disabled whenever a non-empty SecondaryMSA value is
            // supplied, even without the DisableIWA switch.
            get { return CommandLineArgumentExists("DisableIWA") || !string.IsNullOrEmpty(UseSecondaryMsaLoginId); }
        }

        public bool EnableBotIWA
        {
            get { return CommandLineArgumentExists("EnableBotIWA"); }
        }

        public string UseSecondaryMsaLoginId
        {
            // The key read is SecondaryMSA.
            get { return GetCommandLineArgumentValue("SecondaryMSA"); }
        }

        public bool DisableAuthFallback
        {
            get { return CommandLineArgumentExists("DisableAuthFallback"); }
        }

        public bool EmulateCtSessionFailure
        {
            get { return CommandLineArgumentExists("EmulateCtSessionFailure"); }
        }

        public bool DisableUpdate
        {
            get { return CommandLineArgumentExists("DisableUpdate"); }
        }

        public bool DisableUpdateStep
        {
            get { return CommandLineArgumentExists("DisableUpdateStep"); }
        }

        public bool DisableBackgroundUpdate
        {
            get { return CommandLineArgumentExists("DisableBackgroundUpdate"); }
        }

        public string SpecificVersion
        {
            get { return GetCommandLineArgumentValue("SpecificVersion"); }
        }

        public bool ProxySetup
        {
            get { return CommandLineArgumentExists("ProxySetup"); }
        }

        public bool LaunchedFromClassic
        {
            get { return CommandLineArgumentExists("LaunchedFromClassic"); }
        }

        /// <summary>
        /// Read through _parser only, so a toolbarParams value in a UriAction link cannot set it.
        /// The same holds for every getter below that calls _parser directly instead of the merged
        /// helpers.
        /// </summary>
        public string PrivateTrustStorePath
        {
            get { return _parser.GetCommandLineArgumentValue("PrivateTrustStorePath"); }
        }

        public string ToolbarServerUri
        {
            get { return _parser.GetCommandLineArgumentValue("ToolbarServerUri"); }
        }

        public string SearchServerUri
        {
            get { return _parser.GetCommandLineArgumentValue("SearchServerUri"); }
        }

        public bool UseWebLogin
        {
            get { return CommandLineArgumentExists("WebLogin"); }
        }

        public bool Uninstall
        {
            get { return CommandLineArgumentExists("Uninstall"); }
        }

        public bool DisablePlexusInterop
        {
            get { return CommandLineArgumentExists("DisablePlexusInterop"); }
        }

        public bool UseLocalPlexusMetadata
        {
            get { return CommandLineArgumentExists("UseLocalPlexusMetadata"); }
        }

        public bool DisablePlexusIdValidation
        {
            get { return CommandLineArgumentExists("DisablePlexusIdValidation"); }
        }

        public bool PlexusWss
        {
            get { return CommandLineArgumentExists("PlexusWss"); }
        }

        public bool PlexusTls12
        {
            get { return CommandLineArgumentExists("PlexusTls12"); }
        }

        public bool IgnoreCertificateErrors
        {
            get { return _parser.CommandLineArgumentExists("IgnoreCertificateErrors"); }
        }

        public bool? ChangeBrowserProcessPriorityOnPopupOpening
        {
            // Unlike the presence flags, this one needs an explicit value. bool.TryParse accepts
            // true or false in any letter case, and an absent or other value gives null, so
            // callers can keep their own default.
            get { return GetCommandLineArgumentValue<bool>("PopupProcessPriorityElevation", bool.TryParse); }
        }

        public bool DisableBrokenLayoutHandling
        {
            get { return CommandLineArgumentExists("DisableBrokenLayoutHandling"); }
        }

        public bool FailDockingAsserts
        {
            get { return CommandLineArgumentExists("FailDockingAsserts"); }
        }

        public bool DisablePackageVerification
        {
            get { return _parser.CommandLineArgumentExists("DisablePackageVerification"); }
        }

        public bool DisableChromiumAutoBitness
        {
            get { return CommandLineArgumentExists("DisableChromiumAutoBitness"); }
        }

        public bool DisableElectronAutoBitness
        {
            get { return CommandLineArgumentExists("DisableElectronAutoBitness"); }
        }

        public bool HideFromTaskbar
        {
            get { return CommandLineArgumentExists("HideFromTaskbar"); }
        }

        public bool NoLayout
        {
            get { return CommandLineArgumentExists("NoLayout"); }
        }

        public bool EmulatePasswordExpiringSoon
        {
            get { return CommandLineArgumentExists("EmulatePasswordExpiringSoon"); }
        }

        /// <summary>
        /// Resolved once and then cached in _location. It first tries the Location argument, taking
        /// the link before the command line, and then LocationProvider.GetToolbarLocationFromPath.
        /// If both are null or empty it throws ApplicationException; nothing is cached in that
        /// case, so every later get tries again.
        /// </summary>
        public string Location
        {
            get
            {
                if (string.IsNullOrEmpty(_location))
                {
                    string actualLocation = GetCommandLineArgumentValue("Location");

                    if (string.IsNullOrEmpty(actualLocation))
                    {
                        actualLocation = LocationProvider.GetToolbarLocationFromPath();

                        if (string.IsNullOrEmpty(actualLocation))
                        {
                            throw new ApplicationException("Command line parameter Location was null or empty.");
                        }
                    }

                    _location = actualLocation;
                }

                return _location;
            }
        }

        public string ForceWebSSOConfiguration
        {
            get { return GetCommandLineArgumentValue("ForceWebSSOConfiguration"); }
        }

        public TimeSpan? UpdateDuration
        {
            // The key read is RecordedUpdateDuration, in seconds.
            get { return GetTimeSpanFromSeconds("RecordedUpdateDuration"); }
        }

        public TimeSpan? OverrideJobTimer
        {
            // The key read is JobTimerInSeconds.
            get { return GetTimeSpanFromSeconds("JobTimerInSeconds"); }
        }

        public TimeSpan? OverrideForceJobInterval
        {
            get { return GetTimeSpanFromSeconds("ForceJobInterval"); }
        }

        public TimeSpan? PrefCacheSyncInterval
        {
            get { return GetTimeSpanFromSeconds("PrefCacheSyncInterval"); }
        }

        public TimeSpan? OverrideInactivityTimeout
        {
            get { return GetTimeSpanFromSeconds("InactivityTimeout"); }
        }

        /// <summary>
        /// Returns the raw link string from the command line, the same one the constructor parsed.
        /// </summary>
        public string UriAction
        {
            get { return _parser.GetCommandLineArgumentValue("UriAction"); }
        }

        public bool ForceRegisterUriHandler
        {
            get { return _parser.CommandLineArgumentExists("ForceRegisterUriHandler"); }
        }

        /// <summary>
        /// TryParseEnum logs an unknown name and returns false, so an unknown browser type gives
        /// null instead of failing startup.
        /// </summary>
        public BrowserEngineType? ForceBrowserType
        {
            get
            {
                BrowserEngineType result;
                return TryParseEnum(_parser.GetCommandLineArgumentValue("ForceBrowserType"), out result) ? (BrowserEngineType?) result : null;
            }
        }

        public BrowserContainerType? ForceBrowserContainer
        {
            get
            {
                BrowserContainerType result;
                return TryParseEnum(_parser.GetCommandLineArgumentValue("ForceBrowserContainer"), out result) ? (BrowserContainerType?)result : null;
            }
        }

        public string ForceBrowserVersionAlias
        {
            get { return _parser.GetCommandLineArgumentValue("ForceBrowserVersion"); }
        }

        public bool DisableWebSsoCookiePrefetch
        {
            get { return _parser.CommandLineArgumentExists("DisableWebSsoCookiePrefetch"); }
        }

        public string JSessionId
        {
            get { return GetCommandLineArgumentValue("JSESSIONID"); }
        }

        public bool MinimizedToTray
        {
            get { return CommandLineArgumentExists("MinimizedToTray"); }
        }

        public bool UseLocalChromiumHost
        {
            get { return _parser.CommandLineArgumentExists("UseLocalChromiumHost"); }
        }

        public bool UseLocalMagnetoWeb
        {
            get { return _parser.CommandLineArgumentExists("UseLocalMagnetoWeb"); }
        }

        public bool UseLocalMagnetoAutomation
        {
            get { return _parser.CommandLineArgumentExists("UseLocalMagnetoAutomation"); }
        }

        public bool UseLocalToolbar
        {
            get { return _parser.CommandLineArgumentExists("UseLocalToolbar"); }
        }

        public bool UseLocalPlexusBroker
        {
            get { return _parser.CommandLineArgumentExists("UseLocalPlexusBroker"); }
        }

        public bool UseLocalFlaskNet
        {
            get { return _parser.CommandLineArgumentExists("UseLocalFlaskNet"); }
        }

        public bool ExtAppsOnly
        {
            get { return CommandLineArgumentExists("ExtAppsOnly"); }
        }

        public bool SuppressAutoLaunch
        {
            get { return CommandLineArgumentExists("SuppressAutoLaunch"); }
        }

        public string MagnetoHostId
        {
            get { return GetCommandLineArgumentValue("MagnetoHostId"); }
        }

        public bool MagnetoHideRunningWindowsGroup
        {
            get { return CommandLineArgumentExists("MagnetoHideRunningWindowsGroup"); }
        }

        public TimeSpan? MagnetoIPCSendTimeout
        {
            get { return GetTimeSpanFromSeconds("MagnetoIPCSendTimeout"); }
        }

        /// <summary>
        /// Unlike TryParseEnum, Enum.TryParse here fails without logging, and an absent or unknown
        /// value maps to DockManagerMode.NotSpecified rather than null.
        /// </summary>
        public DockManagerMode MagnetoDockManagerMode
        {
            get
            {
                var value = GetCommandLineArgumentValue("MagnetoDockManagerMode");
                DockManagerMode mode;
                if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, out mode))
                {
                    return mode;
                }
                return DockManagerMode.NotSpecified;
            }
        }

        public bool Disable64BitChromiumApps
        {
            get { return CommandLineArgumentExists("Disable64BitChromiumApps"); }
        }

        public bool DisableAN
        {
            get { return CommandLineArgumentExists("DisableAN"); }
        }

        public bool DisablePandora
        {
            get { return CommandLineArgumentExists("DisablePandora"); }
        }

        /// <summary>
        /// The key read is ForceWebLoginStatusCode, without the d of the property name.
        /// </summary>
        public int? ForcedWebLoginStatusCode
        {
            get { return GetIntCommandLineArgumentValue("ForceWebLoginStatusCode"); }
        }

        public bool EnableWADKMetadataValidation
        {
            get { return CommandLineArgumentExists("EnableWADKMetadataValidation"); }
        }

        public bool EnableElectronNotifier
        {
            get { return CommandLineArgumentExists("EnableElectronNotifier"); }
        }

        public bool SkipDotNetCheck { 
            get { return CommandLineArgumentExists("SkipDotNetCheck"); }
        }

        public string MachineName
        {
            get { return GetCommandLineArgumentValue("MachineName"); }
        }

        /// <summary>
        /// Uses the same silent Enum.TryParse but returns null when the value is absent or unknown.
        /// This value and the proxy URL, domain and credentials below come from the command line
        /// only.
        /// </summary>
        public ProxySettingsType? ProxyType
        {
            get
            {
                var value = _parser.GetCommandLineArgumentValue("ProxyType");
                ProxySettingsType proxyType;
                return !string.IsNullOrEmpty(value) && Enum.TryParse(value, out proxyType) ? proxyType : (ProxySettingsType?) null;
            }
        }
            
        public string ProxyUrl
        {
            get { return _parser.GetCommandLineArgumentValue("ProxyUrl"); }
        }

        public string ProxyDomain
        {
            get { return _parser.GetCommandLineArgumentValue("ProxyDomain"); }
        }

        public string ProxyUserName
        {
            get { return _parser.GetCommandLineArgumentValue("ProxyUserName"); }
        }

        public string ProxyPassword
        {
            get { return _parser.GetCommandLineArgumentValue("ProxyPassword"); }
        }

        public string TargetVersion
        {
            get { return GetCommandLineArgumentValue("TargetVersion"); }
        }

        public string AppUserModelId
        {
            get { return GetCommandLineArgumentValue("AppUserModelId"); }
        }
        
        public string InitialLogin
        {
            get { return GetCommandLineArgumentValue("InitialLogin"); }
        }
        
        public string InitialPasswordBase64
        {
            get { return GetCommandLineArgumentValue("InitialPasswordBase64"); }
        }

        public MainUiType? ForceMainUiTypeOverride
        {
            get
            {
                MainUiType result;
                return TryParseEnum(_parser.GetCommandLineArgumentValue("ForceMainUiTypeOverride"), out result) ? (MainUiType?)result : null;
            }
        }

        /// <summary>
        /// Null means the switch was absent or not a true/false value, which is distinct from an
        /// explicit false.
        /// </summary>
        public bool? UseSmartLaunchOrder
        {
            get { return GetCommandLineArgumentValue<bool>("UseSmartLaunchOrder", bool.TryParse); }
        }

        public int? MaxParallelAppsLaunch
        {
            get { return GetIntCommandLineArgumentValue("MaxParallelAppsLaunch"); }
        }

        public bool AcceptGeneralTerms
        {
            get { return _parser.CommandLineArgumentExists("AcceptGeneralTerms"); }
        }

        public bool RejectGeneralTerms
        {
            get { return _parser.CommandLineArgumentExists("RejectGeneralTerms"); }
        }

        public bool ForceDirectAuthentication
        {
            get { return _parser.CommandLineArgumentExists("ForceDirectAuthentication"); }
        }

        public TimeSpan? MyAppsLoadTimeout
        {
            get { return GetTimeSpanFromSeconds("MyAppsLoadTimeout"); }
        }

        public string SuggestedLayout
        {
            get { return GetCommandLineArgumentValue("SuggestedLayout"); }
        }
        
        public string LoadLayout
        {
            get { return GetCommandLineArgumentValue("LoadLayout"); }
        }

        public IdentityProviderType? IdentityProvider
        {
            get
            {
                IdentityProviderType result;
                return TryParseEnum(_parser.GetCommandLineArgumentValue("IdentityProvider"), out result) ? (IdentityProviderType?)result : null;
            }
        }

        public bool ConsiderAllAppsCidp
        {
            get { return _parser.CommandLineArgumentExists("ConsiderAllAppsCidp"); }
        }

        public bool ConsiderAllAppsWebSso
        {
            get { return _parser.CommandLineArgumentExists("ConsiderAllAppsWebSso"); }
        }

        public bool EmulateWebLoginFailure
        {
            get { return _parser.CommandLineArgumentExists("EmulateWebLoginFailure"); }
        }

        public bool DebugLoginWebPage
        {
            get { return _parser.CommandLineArgumentExists("DebugLoginWebPage"); }
        }

        public int? IwaTimeoutSec
        {
            get { return GetIntCommandLineArgumentValue("IwaTimeoutSec"); }
        }

        /// <summary>
        /// The fallback is 24 * 60 * 60 = 86400 seconds. A value that is present but is not an int
        /// also falls back, because the helper returns null.
        /// </summary>
        public int SubscriptionRefreshTimeoutInSeconds
        {
            // Without the argument the hooks are held for a day.
            get { return GetIntCommandLineArgumentValue("SubscriptionRefreshTimeout") ?? 24 * 60 * 60; }
        }

        public bool EnableSubscriptionProlongCancellation
        {
            get { return CommandLineArgumentExists("EnableSubscriptionProlongCancellation"); }
        }

        /// <summary>
        /// Static fields are initialized before any instance constructor runs, so the constructor
        /// can log through this even though it is declared further down.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<CommandLineArguments>();

        /// <summary>
        /// Returns false without logging for null or empty input. Otherwise Enum.Parse matches
        /// member names case-sensitively and also accepts a numeric string. Any exception it raises
        /// is logged with the value and target type and turned into false, and result is default(T)
        /// whenever false is returned.
        /// </summary>
        private static bool TryParseEnum<T>(string value, out T result)
        {
            result = default(T);

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            try
            {
                result = (T) Enum.Parse(typeof (T), value);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while parsing string '{0}' as enum '{1}'", ex, value, typeof (T));
                return false;
            }

            return true;
        }

        private bool CommandLineArgumentExists(string key)
        {
            // True if either the command line or the link's toolbarParams has the key; the command
            // line is checked first and short-circuits.
            return _parser.CommandLineArgumentExists(key) || _uriActionQueryParser.ArgumentExists(key);
        }

        /// <summary>
        /// Parses the merged value as a double number of seconds using the current culture, so
        /// fractions work: "1.5" gives 1.5 seconds. A non-numeric value is logged at debug level
        /// and, like an absent one, gives null.
        /// </summary>
        private TimeSpan? GetTimeSpanFromSeconds(string argumentName)
        {
            var argValue = GetCommandLineArgumentValue(argumentName);
            if (!string.IsNullOrEmpty(argValue))
            {
                double seconds;
                if (double.TryParse(argValue, out seconds))
                {
                    return TimeSpan.FromSeconds(seconds);
                }

                Log.DebugFormat("Cannot parse command line parameter value {0}={1}", argumentName, argValue);
            }
            return null;
        }

        private string GetCommandLineArgumentValue(string key)
        {
            // The link wins: when both sources carry the key, the toolbarParams value is returned,
            // and the command-line value is used only when the link gives null.
            return _uriActionQueryParser.GetArgumentValue(key) ?? _parser.GetCommandLineArgumentValue(key);
        }

        /// <summary>
        /// Needed because Func cannot declare an out parameter; methods such as bool.TryParse match
        /// this signature directly.
        /// </summary>
        private delegate bool ParseDelegate<T>(string source, out T result);

        /// <summary>
        /// Checks presence in both sources before parsing the merged value, and an absent or
        /// non-integer value gives null. For example, MaxParallelAppsLaunch set to "abc" gives
        /// null, not 0.
        /// </summary>
        private int? GetIntCommandLineArgumentValue(string key)
        {
            int? result = null;

            int intResult;
            if (CommandLineArgumentExists(key) && int.TryParse(GetCommandLineArgumentValue(key), out intResult))
            {
                result = intResult;
            }

            return result;
        }

        private double? GetDoubleCommandLineArgumentValue(string key)
        {
            double? result = null;

            double doubleResult;
            if (CommandLineArgumentExists(key) && double.TryParse(GetCommandLineArgumentValue(key), out doubleResult))
            {
                result = doubleResult;
            }

            return result;
        }
        
        /// <summary>
        /// Generic form for nullable struct results: a null or empty value, or a false return from
        /// parseAction, gives null; otherwise the parsed value is returned.
        /// </summary>
        private T? GetCommandLineArgumentValue<T>(string key, ParseDelegate<T> parseAction)
            where T : struct
        {
            var value = GetCommandLineArgumentValue(key);
            T result;
            return !string.IsNullOrEmpty(value) && parseAction(value, out result) ? result : (T?) null;
        }
    }
}
