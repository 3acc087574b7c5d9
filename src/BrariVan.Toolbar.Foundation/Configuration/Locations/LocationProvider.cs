/*
 * Builds and serves a fixed catalogue of deployment environments and of named server locations
 * that point into them. Each location pairs a tier, toolbar and analytics server addresses, an
 * environment and a web login setting. Both tables are built on first access and then cached with
 * their lookup dictionaries for the provider's lifetime, and the location table is filled by
 * indexing into the environment dictionary, so environments are always built first. A forced web
 * SSO value from the command line swaps the per-environment identity configurations and the
 * per-location web login setting for one shared choice, and an unrecognised value throws when the
 * tables are first built. Callers look locations up without regard to case, optionally with
 * override server addresses, follow a location's GSLB name or expand it into fallback names, while
 * a static helper infers a location name from the folder the running assembly was loaded from.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Configuration.Locations
{
    /// <summary>
    /// Provides information about all available locations and environments.
    /// </summary>
    [ManualRegistration]
    public class LocationProvider : ILocationProvider
    {
        #region Logger

        /// <summary>
        /// One static logger is shared by every instance. It records the error before an unknown
        /// forced value throws, the debug notes in the GSLB lookup, the warning when a location is
        /// taken from the executable path, and the debug-only listing of location names.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<LocationProvider>();

        #endregion

        #region Defaults

        /// <summary>
        /// These two flags are passed as the second argument of every EnvironmentDetails built
        /// here, which is the value the environment later reports as IsInternal. Naming them keeps
        /// the long constructor calls readable.
        /// </summary>
        private const bool Internal = true;
        private const bool External = false;

        /// <summary>
        /// These strings serve three roles at once: they are environment names and so keys of the
        /// environment dictionary, some are also location names, and ten of them are the accepted
        /// values of the forced web SSO switches. Every match on them is exact and case-sensitive,
        /// so changing one value means checking all three uses.
        /// </summary>
        private const string SitInternal = "SITINT";
        private const string SitExternal = "SITEXT";
        private const string UatInternal = "UATINT";
        private const string UatExternal = "UATEXT";
        private const string PreProdInternal = "PREPRODINT";
        private const string PreProdExternal = "PREPRODEXT";
        /// <summary>
        /// PREPROD3 and PREPROD4, like PROD3 and PROD4 below, have no internal or external suffix.
        /// The flag passed to each environment marks PREPROD3 and PROD3 as internal and PREPROD4
        /// and PROD4 as external. None of these four is accepted as a forced web SSO value.
        /// </summary>
        private const string PreProd3 = "PREPROD3";
        private const string PreProd4 = "PREPROD4";
        private const string ProdInternal = "PRODINT";
        private const string ProdExternal = "PRODEXT";
        private const string Prod3 = "PROD3";
        private const string Prod4 = "PROD4";
        /// <summary>
        /// The constant's name differs from its value. Every lookup uses the value "TEST1", so that
        /// is the environment and location name callers must pass. The executable-path detection
        /// below never produces it.
        /// </summary>
        private const string AppTestInternal = "TEST1";
        private const string AppTestExternal = "APPTESTEXT";
        private const string QaInternal = "QAINT";
        private const string QaExternal = "QAEXT";
        private const string ProdCopyInternal = "PRODCOPYINT";
        private const string ProdCopyExternal = "PRODCOPYEXT";

        #endregion

        #region Locations that are dependent on command line arguments

        /// <summary>
        /// The command line is only stored here. Both builders read its forced web SSO value later,
        /// on first access to environments or locations, so a bad value surfaces at that point and
        /// not when the provider is constructed.
        /// </summary>
        private readonly ICommandLineArguments _commandLine;

        #endregion

        #region Environments

        /// <summary>
        /// Stays null until GetEnvironments first runs. Nothing resets it, so the forced value seen
        /// on that first build decides the environments for the rest of the provider's life.
        /// </summary>
        private IEnvironment[] _allEnvironments;
        /// <summary>
        /// Keyed by each environment's Name with the default case-sensitive comparer. It is filled
        /// from the cached array, so the dictionary and the Environments property hold the same
        /// instances.
        /// </summary>
        private Dictionary<string, IEnvironment> _environmentDictionary;

        #endregion

        #region Locations

        /// <summary>
        /// Cached location array. It is built lazily like the environments, and building it forces
        /// the environment table to be built too.
        /// </summary>
        private ILocation[] _allLocations;
        /// <summary>
        /// Keys are the location names lowercased with the invariant culture. This is what lets
        /// GetLocation ignore the case of the name it is given.
        /// </summary>
        private Dictionary<string, ILocation> _locationsDictionary;

        #endregion

        #region Constructor

        /// <param name="commandLine">Command line arguments</param>
        public LocationProvider(ICommandLineArguments commandLine)
        {
            // No null check happens here. A null argument would only show up as a
            // NullReferenceException when one of the builders first reads
            // ForceWebSSOConfiguration.
            _commandLine = commandLine;
        }

        #endregion

        #region Environments

        /// <summary>
        /// Returns information about all environments
        /// </summary>
        /// <returns>Information about all environments</returns>
        private IEnvironment[] GetEnvironments()
        {
            // Lazy initialisation through the null-coalescing assignment. The first call builds
            // and stores the array, and later calls return that same array. If the build throws,
            // nothing is stored, so the next call tries again and throws again.
            return _allEnvironments ?? (_allEnvironments = BuildEnvironments());
        }

        /// <summary>
        /// Builds information about all environments
        /// </summary>
        /// <returns>Information about all environments</returns>
        private IEnvironment[] BuildEnvironments()
        {
            // The forced value picks which of the two tables below is returned.
            var forceWebSsoConfigurationLocation = _commandLine.ForceWebSSOConfiguration;
            // Null, empty and whitespace-only values all count as not forced. Each environment
            // then keeps its own web SSO operations, CIDP, CIDP device management and SAML
            // configurations.
            if (string.IsNullOrWhiteSpace(forceWebSsoConfigurationLocation))
            {
                // Per-environment table. The arguments are, in order: name, internal flag, web SSO
                // operations, CIDP operations, CIDP device management, SAML service, autopush key,
                // chat realms, setup environment name, app market marker and registry folder name,
                // matching the property order GetLocation uses to copy an environment. Paired
                // environments share a setup name and marker. For example, PREPRODINT and PREPROD3
                // both use "PREPROD" and "preprod.int", and both take Prod web SSO and CIDP
                // configurations with the Uat autopush key.
                return new IEnvironment[]
                {
                    new EnvironmentDetails(
                        SitInternal,
                        Internal,
						WebSsoOperationsConfig.Sit,
                        CidpOperationsConfig.Uat,
                        CidpOperationsConfig.Uat_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.SitInt,
                        AutopushPublicApiKeyConfig.Sit,
						TestChatRealms,
                        SitInternal,
                        "sit.int",
                        "LanriTia (SIT) - NextGen"),

                    new EnvironmentDetails(
                        SitExternal,
                        External,
						WebSsoOperationsConfig.Sit,
                        CidpOperationsConfig.Uat,
                        CidpOperationsConfig.Uat_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.SitExt,
						AutopushPublicApiKeyConfig.Sit,
						TestChatRealms,
                        SitExternal,
                        "sit.ext",
                        "LanriTia (SIT External) - NextGen"),
                    
                    new EnvironmentDetails(
                        UatInternal,
                        Internal,
						WebSsoOperationsConfig.UatInt,
                        CidpOperationsConfig.Uat,
                        CidpOperationsConfig.Uat_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.UatInt,
						AutopushPublicApiKeyConfig.Uat,
						ProdInternalChatRealms,
                        UatInternal,
                        "uat.int",
                        "LanriTia (UAT) - NextGen"),

                    new EnvironmentDetails(
                        UatExternal,
                        External,
						WebSsoOperationsConfig.UatExt,
                        CidpOperationsConfig.Uat,
                        CidpOperationsConfig.Uat_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.UatExt,
						AutopushPublicApiKeyConfig.Uat,
						ProdExternalChatRealms,
                        UatExternal,
                        "uat.ext",
                        "LanriTia (UAT External) - NextGen"),
                    
                    new EnvironmentDetails(
                        PreProdInternal,
                        Internal,
						WebSsoOperationsConfig.Prod,
                        CidpOperationsConfig.Prod,
                        CidpOperationsConfig.Prod_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.PreprodInt,
						AutopushPublicApiKeyConfig.Uat,
						ProdInternalChatRealms,
                        "PREPROD",
                        "preprod.int",
                        "LanriTia (PREPROD) - NextGen"),
                    
                    new EnvironmentDetails(
                        PreProdExternal,
                        External,
						WebSsoOperationsConfig.Prod,
                        CidpOperationsConfig.Prod,
                        CidpOperationsConfig.Prod_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.PreprodExt,
						AutopushPublicApiKeyConfig.Uat,
						ProdExternalChatRealms,
                        "PREPROD",
                        "preprod.ext",
                        "LanriTia (PREPROD External) - NextGen"),

                    new EnvironmentDetails(
                        PreProd3,
                        Internal,
						WebSsoOperationsConfig.Prod,
                        CidpOperationsConfig.Prod,
                        CidpOperationsConfig.Prod_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.PreprodInt,
						AutopushPublicApiKeyConfig.Uat,
						ProdInternalChatRealms,
                        "PREPROD",
                        "preprod.int",
                        "LanriTia (PREPROD) - NextGen"),

                    new EnvironmentDetails(
                        PreProd4,
                        External,
						WebSsoOperationsConfig.Prod,
                        CidpOperationsConfig.Prod,
                        CidpOperationsConfig.Prod_WebSssoDeviceManagement,
						WebSsoSamlServiceConfig.PreprodExt,
						AutopushPublicApiKeyConfig.Uat,
						ProdExternalChatRealms,
						"PREPROD",
                        "preprod.ext",
                        "LanriTia (PREPROD External) - NextGen"),

                    new EnvironmentDetails(
                        ProdInternal,
                        Internal,
						WebSsoOperationsConfig.Prod,
                        CidpOperationsConfig.Prod,
                        CidpOperationsConfig.Prod_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.ProdInt,
						AutopushPublicApiKeyConfig.Prod,
						ProdInternalChatRealms,
                        "PROD",
                        "prod.int",
                        "LanriTia - NextGen"),
                    
                    new EnvironmentDetails(
                        ProdExternal,
                        External,
						WebSsoOperationsConfig.Prod,
                        CidpOperationsConfig.Prod,
                        CidpOperationsConfig.Prod_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.ProdExt,
						AutopushPublicApiKeyConfig.Prod,
						ProdExternalChatRealms,
                        "PROD",
                        "prod.ext",
                        "LanriTia - NextGen"),
                    
                    new EnvironmentDetails(
                        Prod3,
                        Internal,
						WebSsoOperationsConfig.Prod,
                        CidpOperationsConfig.Prod,
                        CidpOperationsConfig.Prod_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.ProdInt,
						AutopushPublicApiKeyConfig.Prod,
						ProdInternalChatRealms,
                        "PROD",
                        "prod.int",
                        "LanriTia - NextGen"),

                    new EnvironmentDetails(
                        Prod4,
                        External,
						WebSsoOperationsConfig.Prod,
                        CidpOperationsConfig.Prod,
                        CidpOperationsConfig.Prod_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.ProdExt,
						AutopushPublicApiKeyConfig.Prod,
						ProdExternalChatRealms,
                        "PROD",
                        "prod.ext",
                        "LanriTia - NextGen"),

                    new EnvironmentDetails(
                        AppTestInternal,
                        Internal,
						WebSsoOperationsConfig.UatInt,
                        CidpOperationsConfig.Uat,
                        CidpOperationsConfig.Uat_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.UatInt,
						AutopushPublicApiKeyConfig.Uat,
						TestChatRealms,
                        AppTestInternal,
                        "clienttest1.int",
                        "LanriTia (TEST1) - NextGen"),
                    
                    new EnvironmentDetails(
                        AppTestExternal,
                        External,
						WebSsoOperationsConfig.UatExt,
                        CidpOperationsConfig.Uat,
                        CidpOperationsConfig.Uat_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.UatExt,
						AutopushPublicApiKeyConfig.Uat,
						TestChatRealms,
                        AppTestExternal,
                        "clienttest1.ext",
                        "LanriTia (APPTEST External) - NextGen"),

                    new EnvironmentDetails(
                        ProdCopyInternal,
                        Internal,
						WebSsoOperationsConfig.UatInt,
                        CidpOperationsConfig.Prod,
                        CidpOperationsConfig.Prod_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.UatInt,
						AutopushPublicApiKeyConfig.Uat,
						TestChatRealms,
                        ProdCopyInternal,
                        "prodcopy.int",
                        "LanriTia (PRODCOPY) - NextGen"),

                    new EnvironmentDetails(
                        ProdCopyExternal,
                        External,
						WebSsoOperationsConfig.UatExt,
                        CidpOperationsConfig.Prod,
                        CidpOperationsConfig.Prod_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.UatExt,
						AutopushPublicApiKeyConfig.Uat,
						TestChatRealms,
                        ProdCopyExternal,
                        "prodcopy.ext",
                        "LanriTia (PRODCOPY External) - NextGen"),
                    
                    new EnvironmentDetails(
                        QaInternal,
                        Internal,
						WebSsoOperationsConfig.UatInt,
                        CidpOperationsConfig.Uat,
                        CidpOperationsConfig.Uat_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.UatInt,
						AutopushPublicApiKeyConfig.Sit,
						TestChatRealms,
                        QaInternal,
                        "qa.int",
                        "LanriTia (QA) - NextGen"),

                    new EnvironmentDetails(
                        QaExternal,
                        External,
						WebSsoOperationsConfig.UatExt,
                        CidpOperationsConfig.Uat,
                        CidpOperationsConfig.Uat_WebSssoDeviceManagement,
                        WebSsoSamlServiceConfig.UatExt,
						AutopushPublicApiKeyConfig.Sit,
						TestChatRealms,
                        QaExternal,
                        "qa.ext",
                        "LanriTia (QA External) - NextGen"),
                };
            }

            // All four locals are assigned in every case, and the default case throws. That
            // satisfies the compiler's definite-assignment check, so a new case must set all four
            // or the file stops compiling.
            WebSsoSamlServiceConfig websSsoSamlServiceConfig;
            WebSsoOperationsConfig webSsoOperationsConfig;
            ICidpOperationsConfig cidpOperationsConfig;
            ICidpOperationsConfig cidpOperationsConfig_WebSssoDeviceManagement;
            // An exact, case-sensitive string switch. Only the ten INT and EXT names listed below
            // are accepted. "sitint", PREPROD3, PROD4, TEST1, APPTESTEXT, PRODCOPYINT or
            // PRODCOPYEXT all fall to the default case and throw.
            switch (forceWebSsoConfigurationLocation)
            {
                // The two SIT values pick the same web SSO operations and CIDP configurations and
                // differ only in the SAML service configuration.
                case SitInternal:
                    websSsoSamlServiceConfig = WebSsoSamlServiceConfig.SitInt;
                    webSsoOperationsConfig = WebSsoOperationsConfig.Sit;
                    cidpOperationsConfig = CidpOperationsConfig.Uat;
                    cidpOperationsConfig_WebSssoDeviceManagement = CidpOperationsConfig.Uat_WebSssoDeviceManagement;
                    break;
                case SitExternal:
                    websSsoSamlServiceConfig = WebSsoSamlServiceConfig.SitExt;
                    webSsoOperationsConfig = WebSsoOperationsConfig.Sit;
                    cidpOperationsConfig = CidpOperationsConfig.Uat;
                    cidpOperationsConfig_WebSssoDeviceManagement = CidpOperationsConfig.Uat_WebSssoDeviceManagement;
                    break;
                // The QA cases select exactly the same four configurations as the matching UAT
                // cases below. Forcing QAINT and forcing UATINT therefore produce identical
                // environments.
                case QaInternal:
                    websSsoSamlServiceConfig = WebSsoSamlServiceConfig.UatInt;
                    webSsoOperationsConfig = WebSsoOperationsConfig.UatInt;
                    cidpOperationsConfig = CidpOperationsConfig.Uat;
                    cidpOperationsConfig_WebSssoDeviceManagement = CidpOperationsConfig.Uat_WebSssoDeviceManagement;
                    break;
                case QaExternal:
                    websSsoSamlServiceConfig = WebSsoSamlServiceConfig.UatExt;
                    webSsoOperationsConfig = WebSsoOperationsConfig.UatExt;
                    cidpOperationsConfig = CidpOperationsConfig.Uat;
                    cidpOperationsConfig_WebSssoDeviceManagement = CidpOperationsConfig.Uat_WebSssoDeviceManagement;
                    break;
                case UatInternal:
                    websSsoSamlServiceConfig = WebSsoSamlServiceConfig.UatInt;
                    webSsoOperationsConfig = WebSsoOperationsConfig.UatInt;
                    cidpOperationsConfig = CidpOperationsConfig.Uat;
                    cidpOperationsConfig_WebSssoDeviceManagement = CidpOperationsConfig.Uat_WebSssoDeviceManagement;
                    break;
                case UatExternal:
                    websSsoSamlServiceConfig = WebSsoSamlServiceConfig.UatExt;
                    webSsoOperationsConfig = WebSsoOperationsConfig.UatExt;
                    cidpOperationsConfig = CidpOperationsConfig.Uat;
                    cidpOperationsConfig_WebSssoDeviceManagement = CidpOperationsConfig.Uat_WebSssoDeviceManagement;
                    break;
                // The preprod and prod cases all use the Prod web SSO operations and Prod CIDP
                // configurations. Preprod and prod, internal and external, are told apart only by
                // the SAML service configuration.
                case PreProdInternal:
                    websSsoSamlServiceConfig = WebSsoSamlServiceConfig.PreprodInt;
                    webSsoOperationsConfig = WebSsoOperationsConfig.Prod;
                    cidpOperationsConfig = CidpOperationsConfig.Prod;
                    cidpOperationsConfig_WebSssoDeviceManagement = CidpOperationsConfig.Prod_WebSssoDeviceManagement;
                    break;
                case PreProdExternal:
                    websSsoSamlServiceConfig = WebSsoSamlServiceConfig.PreprodExt;
                    webSsoOperationsConfig = WebSsoOperationsConfig.Prod;
                    cidpOperationsConfig = CidpOperationsConfig.Prod;
                    cidpOperationsConfig_WebSssoDeviceManagement = CidpOperationsConfig.Prod_WebSssoDeviceManagement;
                    break;
                case ProdInternal:
                    websSsoSamlServiceConfig = WebSsoSamlServiceConfig.ProdInt;
                    webSsoOperationsConfig = WebSsoOperationsConfig.Prod;
                    cidpOperationsConfig = CidpOperationsConfig.Prod;
                    cidpOperationsConfig_WebSssoDeviceManagement = CidpOperationsConfig.Prod_WebSssoDeviceManagement;
                    break;
                case ProdExternal:
                    websSsoSamlServiceConfig = WebSsoSamlServiceConfig.ProdExt;
                    webSsoOperationsConfig = WebSsoOperationsConfig.Prod;
                    cidpOperationsConfig = CidpOperationsConfig.Prod;
                    cidpOperationsConfig_WebSssoDeviceManagement = CidpOperationsConfig.Prod_WebSssoDeviceManagement;
                    break;
                // Any value that is not blank and is not one of the ten cases stops the build. The
                // error is logged first so the bad value appears in the log even if the caller
                // swallows the exception.
                default:
                    // The log message and the exception message repeat the raw forced value.
                    // Callers can see exactly what the command line held, including case.
                    Log.Error($"Unknown force webSSO configuration parameter value: {forceWebSsoConfigurationLocation}. Exiting.");
                    throw new InvalidDataException($"Unknown force webSSO configuration parameter value: {forceWebSsoConfigurationLocation}");
            }

            // Forced table. It has the same names, flags, autopush keys, chat realms and setup,
            // marker and registry strings as the default table. Only the four identity
            // configurations chosen by the switch are replaced, and the same instances are shared
            // by all eighteen entries. For example, forcing UATEXT gives PRODINT the UatExt web
            // SSO operations and the UatExt SAML configuration while it keeps the Prod autopush
            // key.
            return new IEnvironment[]
            {
                new EnvironmentDetails(
                    SitInternal,
                    Internal,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Sit,
                    TestChatRealms,
                    SitInternal,
                    "sit.int",
                    "LanriTia (SIT) - NextGen"),

                new EnvironmentDetails(
                    SitExternal,
                    External,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Sit,
                    TestChatRealms,
                    SitExternal,
                    "sit.ext",
                    "LanriTia (SIT External) - NextGen"),

                new EnvironmentDetails(
                    UatInternal,
                    Internal,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Uat,
                    ProdInternalChatRealms,
                    UatInternal,
                    "uat.int",
                    "LanriTia (UAT) - NextGen"),

                new EnvironmentDetails(
                    UatExternal,
                    External,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Uat,
                    ProdExternalChatRealms,
                    UatExternal,
                    "uat.ext",
                    "LanriTia (UAT External) - NextGen"),

                new EnvironmentDetails(
                    PreProdInternal,
                    Internal,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Uat,
                    ProdInternalChatRealms,
                    "PREPROD",
                    "preprod.int",
                    "LanriTia (PREPROD) - NextGen"),

                new EnvironmentDetails(
                    PreProdExternal,
                    External,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Uat,
                    ProdExternalChatRealms,
                    "PREPROD",
                    "preprod.ext",
                    "LanriTia (PREPROD External) - NextGen"),

                new EnvironmentDetails(
                    PreProd3,
                    Internal,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Uat,
                    ProdInternalChatRealms,
                    "PREPROD",
                    "preprod.int",
                    "LanriTia (PREPROD) - NextGen"),

                new EnvironmentDetails(
                    PreProd4,
                    External,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Uat,
                    ProdExternalChatRealms,
                    "PREPROD",
                    "preprod.ext",
                    "LanriTia (PREPROD External) - NextGen"),

                new EnvironmentDetails(
                    ProdInternal,
                    Internal,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Prod,
                    ProdInternalChatRealms,
                    "PROD",
                    "prod.int",
                    "LanriTia - NextGen"),

                new EnvironmentDetails(
                    ProdExternal,
                    External,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Prod,
                    ProdExternalChatRealms,
                    "PROD",
                    "prod.ext",
                    "LanriTia - NextGen"),

                new EnvironmentDetails(
                    Prod3,
                    Internal,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Prod,
                    ProdInternalChatRealms,
                    "PROD",
                    "prod.int",
                    "LanriTia - NextGen"),

                new EnvironmentDetails(
                    Prod4,
                    External,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Prod,
                    ProdExternalChatRealms,
                    "PROD",
                    "prod.ext",
                    "LanriTia - NextGen"),

                new EnvironmentDetails(
                    AppTestInternal,
                    Internal,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Uat,
                    TestChatRealms,
                    AppTestInternal,
                    "clienttest1.int",
                    "LanriTia (TEST1) - NextGen"),

                new EnvironmentDetails(
                    AppTestExternal,
                    External,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Uat,
                    TestChatRealms,
                    AppTestExternal,
                    "clienttest1.ext",
                    "LanriTia (APPTEST External) - NextGen"),

                new EnvironmentDetails(
                    ProdCopyInternal,
                    Internal,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Uat,
                    TestChatRealms,
                    ProdCopyInternal,
                    "prodcopy.int",
                    "LanriTia (PRODCOPY) - NextGen"),

                new EnvironmentDetails(
                    ProdCopyExternal,
                    External,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Uat,
                    TestChatRealms,
                    ProdCopyExternal,
                    "prodcopy.ext",
                    "LanriTia (PRODCOPY External) - NextGen"),

                new EnvironmentDetails(
                    QaInternal,
                    Internal,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Sit,
                    TestChatRealms,
                    QaInternal,
                    "qa.int",
                    "LanriTia (QA) - NextGen"),

                new EnvironmentDetails(
                    QaExternal,
                    External,
                    webSsoOperationsConfig,
                    cidpOperationsConfig,
                    cidpOperationsConfig_WebSssoDeviceManagement,
                    websSsoSamlServiceConfig,
                    AutopushPublicApiKeyConfig.Sit,
                    TestChatRealms,
                    QaExternal,
                    "qa.ext",
                    "LanriTia (QA External) - NextGen"),
            };
        }

        /// <summary>
        /// Returns information about all environments (with lookup dictionary)
        /// </summary>
        /// <returns>Information about all environments (with lookup dictionary)</returns>
        private Dictionary<string, IEnvironment> GetEnvironmentsDict()
        {
            // Calling this builds the environment array if needed. ToDictionary throws an
            // ArgumentException if two environments share a Name, so every new environment needs a
            // unique name. BuildAllLocations indexes this dictionary directly, so a missing name
            // there raises KeyNotFoundException.
            return _environmentDictionary ?? (_environmentDictionary = GetEnvironments().ToDictionary(x => x.Name, x => x));
        }

        #endregion

        #region Test chat realm hosts

        /// <summary>
        /// Chat server hosts for test environments.
        /// </summary>
        private static readonly string[] TestChatRealms = {
            "nsps://gmafxu12.uk.example:9205",
        };

        /// <summary>
        /// Chat server hosts for external environments.
        /// </summary>
        private static readonly string[] ProdExternalChatRealms = {
            "nsps://chat1.cdc.autobahnfx.example:443",
            "nsps://chat2.wdc.autobahnfx.example:443",
            "nhpsc://chat1.cdc.autobahnfx.example:443",
            "nhpsc://chat2.wdc.autobahnfx.example:443",
            "nhpsc://chat1.cdc.autobahnfx.vpn.example:41640",
            "nhpsc://chat2.wdc.autobahnfx.vpn.example:41640",
        };

        /// <summary>
        /// Chat server hosts for internal environments.
        /// </summary>
        private static readonly string[] ProdInternalChatRealms = {
            "nsps://longmabfxpopp5-lower.uk.example:41640",
            "nsps://longmabfxpopp6-lower.uk.example:41640",
            "nhpsc://chat1.cdc.autobahnfx.example:443",
            "nhpsc://chat2.wdc.autobahnfx.example:443",
        };

        #endregion

        #region Locations

        #region Toolbar

        /// <summary>
        /// Toolbar server URI for Prod external GSLB location.
        /// </summary>
        public const string ProdExtGslbServer = "https://toolbar-autobahn.egslb.example/";

        /// <summary>
        /// Toolbar server URI for Prod external UK location.
        /// </summary>
        public const string ProdExtUkServer = "https://www.toolbar.autobahn.example/";

        /// <summary>
        /// Toolbar server URI for Prod external US location.
        /// </summary>
        public const string ProdExtUsServer = "https://www.toolbar-us.autobahn.example/";

        /// <summary>
        /// Toolbar server URI for Prod external SG location.
        /// </summary>
        public const string ProdExtSgServer = "https://www.toolbar-sg.autobahn.example/";

        /// <summary>
        /// Toolbar server URI for UAT internal GSLB location.
        /// </summary>
        public const string UatIntGslbServer = "https://int-toolbar-autobahn.gslb.example/";

        /// <summary>
        /// Toolbar server URI for UAT external GSLB location.
        /// </summary>
        public const string UatExtGslbServer = "https://int-ext-toolbar-autobahn.gslb.example/";

        /// <summary>
        /// Toolbar server URI for UAT external UK location.
        /// </summary>
        public const string UatExtUkServer = "https://integration.ext.uat.toolbar-uk.autobahn.intranet.example/";

        /// <summary>
        /// Toolbar server URI for UAT external US location.
        /// </summary>
        public const string UatExtUsServer = "https://integration.ext.toolbar-us.autobahn.intranet.example/";

        /// <summary>
        /// Toolbar server URI for UAT external SG location.
        /// </summary>
        public const string UatExtSgServer = "https://integration.ext.toolbar-sg.autobahn.intranet.example/";

        /// <summary>
        /// Toolbar server URI for ProdCopy internal location.
        /// </summary>
        public const string ProdCopyIntServer = "https://prodcopy.toolbar-autobahn.gm.intranet.example/";

        /// <summary>
        /// Toolbar server URI for ProdCopy external location.
        /// </summary>
        public const string ProdCopyExtServer = "https://apptest-ext.ext.toolbar.autobahn.intranet.example/";

        /// <summary>
        /// Toolbar server URI for Qa external GSLB location.
        /// </summary>
        public const string QaExtGslbServer = "https://qa1-ext-toolbar.autobahn.intranet.example/";

        /// <summary>
        /// Toolbar server URI for Qa external UK location.
        /// </summary>
        public const string QaExtUkServer = "https://qa1.external.toolbar.autobahn.intranet.example/";

        /// <summary>
        /// Toolbar server URI for Qa external US location.
        /// </summary>
        public const string QaExtUsServer = "https://qa1.external.toolbar-us.autobahn.intranet.example/";

        /// <summary>
        /// Toolbar server URI for Qa external SG location.
        /// </summary>
        public const string QaExtSgServer = "https://qa1.external.toolbar-sg.autobahn.intranet.example/";

        /// <summary>
        /// Toolbar server URI for SIT external location.
        /// </summary>
        public const string SitExtServer = "https://integration.ext.toolbar.autobahn.intranet.example/";

        /// <summary>
        /// Toolbar server URI for PreProd external location.
        /// </summary>
        public const string PreProdExtServer = "https://uat.toolbar-uk.autobahn.example/";
        #endregion


        #region AutopushAnalytic

        /// <summary>
        /// Server uri for internal integration AutopushAnalytic server UK location.
        /// </summary>  
        public const string SitIntUkAnalytic = "https://autopush.integration.toolbar-autobahn.gm.intranet.example";

        /// <summary>
        /// Server uri for external qa GSLB location.
        /// </summary>
        public const string QaExtGslbAnalytic = "https://autopush.qa1-ext-toolbar.autobahn.intranet.example";

        /// <summary>
        /// Server uri for internal qa GSLB location.
        /// </summary>
        public const string QaIntGslbAnalytic = "https://autopush.qa1-int-toolbar.autobahn.intranet.example";

        /// <summary>
        /// Server uri for external qa1 US location.
        /// </summary>
        public const string QaExtUsAnalytic = "https://autopush.qa1.external.toolbar-us.autobahn.intranet.example";

        /// <summary>
        /// Server uri for internal qa US location.
        /// </summary>
        public const string QaIntUsAnalytic = "https://autopush.qa1.toolbar-autobahn.gm.us.intranet.example";

        /// <summary>
        /// Server uri for internal qa UK location.
        /// </summary>
        public const string QaIntUkAnalytic = "https://autopush.qa1.toolbar-autobahn.gm.intranet.example";

        /// <summary>
        /// Server uri for internal qa SG location.
        /// </summary>
        public const string QaIntSgAnalytic = "https://autopush.qa1.toolbar-autobahn.gm.sg.intranet.example";

        /// <summary>
        /// Server uri for external uat GSLB location.
        /// </summary>
        public const string UatExtGslbAnalytic = "https://autopush.int-ext-toolbar-autobahn.gslb.example";

        /// <summary>
        /// Server uri for external uat SG location.
        /// </summary>
        public const string UatExtSgAnalytic = "https://autopush.integration.ext.toolbar-sg.autobahn.intranet.example";

        /// <summary>
        /// Server uri for external uat UK location.
        /// </summary>
        public const string UatExtUkAnalytic = "https://autopush.integration.ext.uat.toolbar-uk.autobahn.intranet.example";

        /// <summary>
        /// Server uri for external uat US location.
        /// </summary>
        public const string UatExtUsAnalytic = "https://autopush.integration.ext.toolbar-us.autobahn.intranet.example";

        /// <summary>
        /// Server uri for internal uat GSLB location.
        /// </summary>
        public const string UatIntGslbAnalytic = "https://autopush.int-toolbar-autobahn.gslb.example";

        /// <summary>
        /// Server uri for internal uat SG location.
        /// </summary>
        public const string UatIntSgAnalytic = "https://autopush.integration.toolbar-autobahn.gm.sg.intranet.example";

        /// <summary>
        /// Server uri for internal uat UK location.
        /// </summary>
        public const string UatIntUkAnalytic = "https://autopush.uat.toolbar-autobahn.gm.intranet.example";

        /// <summary>
        /// Server uri for internal uat US location.
        /// </summary>
        public const string UatIntUsAnalytic = "https://autopush.integration.toolbar-autobahn.gm.us.intranet.example";

        /// <summary>
        /// Server uri for preprod external UK analytic location. 
        /// </summary>
        public const string PreprodExtUkAnalytic = "https://autopush.uat.toolbar-uk.autobahn.example";

        /// <summary>
        /// Server uri for preprod internal UK analytic location. 
        /// </summary>
        public const string PreprodIntUkAnalytic = "https://autopush.preprod.toolbar-autobahn.gm.intranet.example";

        /// <summary>
        /// Server uri for prod external GSLB analytic location.
        /// </summary>
        public const string ProdExtGslbAnalytic = "https://autopush.toolbar-autobahn.egslb.example";

        /// <summary>
        /// Server uri for prod external SG analytic location.
        /// </summary>
        public const string ProdExtSgAnalytic = "https://autopush.www.toolbar-sg.autobahn.example";

        /// <summary>
        /// Server uri for prod external UK analytic location.
        /// </summary>
        public const string ProdExtUkAnalytic = "https://autopush.www.toolbar.autobahn.example";

        /// <summary>
        /// Server uri for prod external US analytic location.
        /// </summary>
        public const string ProdExtUsAnalytic = "https://autopush.www.toolbar-us.autobahn.example";

        /// <summary>
        /// Server uri for prod internal GSLB analytic location.
        /// </summary>
        public const string ProdIntGslbAnalytic = "https://autopush.toolbar-autobahn.gslb.example";

        /// <summary>
        /// Server uri for prod internal SG analytic location.
        /// </summary>
        public const string ProdIntSgAnalytic = "https://autopush.toolbar-autobahn.gm.sg.intranet.example";

        /// <summary>
        /// Server uri for prod internal UK analytic location.
        /// </summary>
        public const string ProdIntUkAnalytic = "https://autopush.toolbar-autobahn.gm.intranet.example";

        /// <summary>
        /// Server uri for prod internal US analytic location.
        /// </summary>
        public const string ProdIntUsAnalytic = "https://autopush.toolbar-autobahn.gm.us.intranet.example";

        /// <summary>
        /// Server uri for prod super GSLB analytic location.
        /// </summary>
        public const string ProdSuperGslbAnalytic = "https://autopush.toolbar.autobahn.example";

        #endregion

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only when the
        /// calling code defines DEBUG. In other builds no listing is produced, and the location
        /// table is not forced into being by it.
        /// </summary>
        [Conditional("DEBUG")]
        private void LogAvailableLocationsMessage()
        {
            // The header and each name go on separate lines. The listing is sent to the log as one
            // multi-line Info entry.
            var message = new StringBuilder("Available locations are:");
            message.AppendLine();
            // Walking the dictionary builds the locations if they are not built yet. The keys are
            // the lowercased names, so the listing shows them in lower case.
            foreach (var location in GetLocationsDictionary())
            {
                message.AppendLine(location.Key);
            }
            // Logged at Info level, but only reachable in DEBUG builds because of the attribute
            // above.
            Log.Info(message.ToString());
        }

        #region WebLoginConfigs

        /// <summary>
        /// These login endpoints are the first argument of each WebLoginConfig below. The
        /// Int-prefixed configurations use the intranet variants, and the others use the plain
        /// ones.
        /// </summary>
        private const string WebSsoUatUri = "https://login.isso.intranet.example";
        private const string WebSsoUatInternalUri = "https://login-intranet.isso.intranet.example";
        private const string WebSsoSitUri = "https://dev-login.isso.intranet.example";
        private const string WebSsoProdUri = "https://login.isso.example";
        private const string WebSsoProdInternalUri = "https://login-intranet.isso.example";

        /// <summary>
        /// WebLogin configuration for prod external environment.
        /// </summary>
        private static readonly WebLoginConfig ProdWebLoginConfig = new WebLoginConfig(
            WebSsoProdUri,
            ProdExtGslbServer,
            new[]
            {
                "https://www.toolbar.autobahn.example/",
                "https://www.toolbar-us.autobahn.example/",
                "https://www.toolbar-sg.autobahn.example/",
            });

        /// <summary>
        /// WebLogin configuration for preprod external environment.
        /// </summary>
        private static readonly WebLoginConfig PreProdWebLoginConfig = new WebLoginConfig(
            WebSsoProdUri,
            PreProdExtServer,
            new string[]
            {
            });

        /// <summary>
        /// WebLogin configuration for external uat environment.
        /// </summary>
        private static readonly WebLoginConfig UatWebLoginConfig = new WebLoginConfig(
            WebSsoUatUri,
            UatExtGslbServer,
            new[]
            {
                "https://integration.ext.toolbar-us.autobahn.intranet.example/",
                "https://integration.ext.toolbar-sg.autobahn.intranet.example/",
                "https://integration.ext.uat.toolbar-uk.autobahn.intranet.example/",
            });

        /// <summary>
        /// WebLogin configuration for external qa environment.
        /// </summary>
        private static readonly WebLoginConfig QaWebLoginConfig = new WebLoginConfig(
            WebSsoUatUri,
            QaExtGslbServer,
            new[]
            {
                "https://qa1.external.toolbar-us.autobahn.intranet.example/",
                "https://qa1.external.toolbar-sg.autobahn.intranet.example/",
                "https://qa1.external.toolbar.autobahn.intranet.example/",
            });

        /// <summary>
        /// Used by the SITEXT and SITEXTUK locations when no web SSO value is forced. Its extra
        /// address list holds a single entry.
        /// </summary>
        private static readonly WebLoginConfig SitWebLoginConfig = new WebLoginConfig(
            WebSsoSitUri,
            SitExtServer,
            new[]
            {
                "https://login-intranet.isso.intranet.example",
            });

        /// <summary>
        /// Used by the internal prod locations PRODINTGSLB, PRODINT, their regional entries and the
        /// PROD3 group when no value is forced. It shares the toolbar server and extra address list
        /// with ProdWebLoginConfig and differs only in the login endpoint.
        /// </summary>
        private static readonly WebLoginConfig IntProdWebLoginConfig = new WebLoginConfig(
            WebSsoProdInternalUri,
            ProdExtGslbServer,
            new[]
            {
                "https://www.toolbar.autobahn.example/",
                "https://www.toolbar-us.autobahn.example/",
                "https://www.toolbar-sg.autobahn.example/",
            });

        /// <summary>
        /// WebLogin configuration for preprod internal environment.
        /// </summary>
        private static readonly WebLoginConfig IntPreProdWebLoginConfig = new WebLoginConfig(
            WebSsoProdInternalUri,
            PreProdExtServer,
            new string[]
            {
            });
        /// <summary>
        /// WebLogin configuration for internal uat environment.
        /// </summary>
        private static readonly WebLoginConfig IntUatWebLoginConfig = new WebLoginConfig(
            WebSsoUatInternalUri,
            UatExtGslbServer,
            new[]
            {
                "https://integration.ext.toolbar-us.autobahn.intranet.example/",
                "https://integration.ext.toolbar-sg.autobahn.intranet.example/",
                "https://integration.ext.uat.toolbar-uk.autobahn.intranet.example/",
            });

        /// <summary>
        /// WebLogin configuration for internal qa environment.
        /// </summary>
        private static readonly WebLoginConfig IntQaWebLoginConfig = new WebLoginConfig(
            WebSsoUatInternalUri,
            QaExtGslbServer,
            new[]
            {
                "https://qa1.external.toolbar-us.autobahn.intranet.example/",
                "https://qa1.external.toolbar-sg.autobahn.intranet.example/",
                "https://qa1.external.toolbar.autobahn.intranet.example/",
            });

        /// <summary>
        /// Used by SITINT_AUTO, SITINT and SITINTUK in the default table. In the forced table, both
        /// SIT values select it for every location. Its extra address list is empty.
        /// </summary>
        private static readonly WebLoginConfig IntSitWebLoginConfig = new WebLoginConfig(
            WebSsoUatInternalUri,
            SitExtServer,
            new string[]
            {

            });


        #endregion

        #region AllLocations

        /// <summary>
        /// Locations grouped by environment
        /// </summary>
        private static readonly string[] SitIntLocations = new[] { "SITINTUK" };

        /// <summary>
        /// Locations grouped by environment
        /// </summary>
        private static readonly string[] SitExtLocations = new[] { "SITEXTUK" };

        /// <summary>
        /// Locations grouped by environment
        /// </summary>
        private static readonly string[] UatIntLocations = new[] { "UATINTUK", "UATINTUS", "UATINTSG" };

        /// <summary>
        /// Locations grouped by environment
        /// </summary>
        private static readonly string[] UatExtLocations = new[] { "UATEXTUK", "UATEXTUS", "UATEXTSG" };

        /// <summary>
        /// Locations grouped by environment
        /// </summary>
        private static readonly string[] ProdIntLocations = new[] { "PRODINTUK", "PRODINTUS", "PRODINTSG" };

        /// <summary>
        /// Locations grouped by environment
        /// </summary>
        private static readonly string[] ProdExtLocations = new[] { "PRODEXTUK", "PRODEXTUS", "PRODEXTSG" };

        /// <summary>
        /// Fallback locations to be used for GSLB lookup fallback
        /// </summary>
        private static readonly Dictionary<string, IEnumerable<string>> LocationsFallback = new Dictionary<string, IEnumerable<string>>
        {
            { "SITINT_AUTO", SitIntLocations.Concat(SitExtLocations) },
            { "UATINTGSLB", UatIntLocations },
            { "UATEXTGSLB", UatExtLocations },
            { "PRODINTGSLB", new[] { ProdInternal }.Concat(ProdIntLocations) },
            { ProdInternal, ProdIntLocations },
            { "PRODEXTGSLB", new[] { ProdExternal }.Concat(ProdExtLocations) },
            { ProdExternal, ProdExtLocations },
            { "PROD", new[] { ProdInternal, ProdExternal, "RADIANZDR" }.Concat(ProdIntLocations).Concat(ProdExtLocations) },
            { "RADIANZ", new[] { "RADIANZDR" } },
        };

        #endregion

        /// <summary>
        /// Returns all available default locations.
        /// </summary>
        /// <returns>Information about all available locations.</returns>
        private ILocation[] GetAllLocations()
        {
            // Same lazy pattern as GetEnvironments. The build also fills the environment
            // dictionary, because each row indexes it by environment name.
            return _allLocations ?? (_allLocations = BuildAllLocations());
        }

        /// <summary>
        /// Builds information about all available locations.
        /// </summary>
        /// <returns>Information about all available locations.</returns>
        private ILocation[] BuildAllLocations()
        {
            // The forced value is read again here, not shared with the environment builder. Each
            // table decides independently, but both read the same command line property, so they
            // agree.
            var forceWebSsoConfigurationLocation = _commandLine.ForceWebSSOConfiguration;
            // Blank means each location keeps its own web login configuration from the static
            // fields above.
            if (string.IsNullOrWhiteSpace(forceWebSsoConfigurationLocation))
            {
                // Each row gives name, tier, toolbar server URI, analytics URI, environment, web
                // login configuration, an optional flag and an optional GSLB location name.
                // SITINT_AUTO, PREPROD and PROD have no environment, so GetLocations never returns
                // them. Regional rows name their group: UATINTUS points to UATINTGSLB, PRODEXTSG
                // to PRODEXTGSLB, PROD3INTUK to PROD3, and each QAINT row to QAINT. Every
                // environment indexed here must exist in the environment table.
                return new LocationDetails[]
                {
                    new LocationDetails(
                        "SITINT_AUTO",
                        LocationTier.Sit,
                        UatIntGslbServer,
                        SitIntUkAnalytic,
                        null,
                        IntSitWebLoginConfig,
                        true),

                    new LocationDetails(SitInternal, LocationTier.Sit, "https://integration.toolbar-autobahn.gm.intranet.example/", SitIntUkAnalytic, GetEnvironmentsDict()[SitInternal], IntSitWebLoginConfig),
                    new LocationDetails("SITINTUK", LocationTier.Sit, "https://integration.toolbar-autobahn.gm.intranet.example/", SitIntUkAnalytic, GetEnvironmentsDict()[SitInternal], IntSitWebLoginConfig),

                    new LocationDetails(SitExternal, LocationTier.Sit, SitExtServer, SitIntUkAnalytic, GetEnvironmentsDict()[SitExternal], SitWebLoginConfig),
                    new LocationDetails("SITEXTUK", LocationTier.Sit, SitExtServer, SitIntUkAnalytic, GetEnvironmentsDict()[SitExternal], SitWebLoginConfig),

                    new LocationDetails("UATINTUK", LocationTier.Uat, "https://uat.toolbar-autobahn.gm.intranet.example/", UatIntUkAnalytic, GetEnvironmentsDict()[UatInternal], IntUatWebLoginConfig, false, "UATINTGSLB"),
                    new LocationDetails("UATINTUS", LocationTier.Uat, "https://integration.toolbar-autobahn.gm.us.intranet.example/", UatIntUsAnalytic, GetEnvironmentsDict()[UatInternal], IntUatWebLoginConfig, false, "UATINTGSLB"),
                    new LocationDetails("UATINTSG", LocationTier.Uat, "https://integration.toolbar-autobahn.gm.sg.intranet.example/", UatIntSgAnalytic, GetEnvironmentsDict()[UatInternal], IntUatWebLoginConfig, false, "UATINTGSLB"),
                    new LocationDetails("UATINTGSLB", LocationTier.Uat, UatIntGslbServer, UatIntGslbAnalytic, GetEnvironmentsDict()[UatInternal], IntUatWebLoginConfig, true, "UATINTGSLB"),

                    new LocationDetails("UATEXTUK", LocationTier.Uat, UatExtUkServer, UatExtUkAnalytic, GetEnvironmentsDict()[UatExternal], UatWebLoginConfig, false, "UATEXTGSLB"),
                    new LocationDetails("UATEXTUS", LocationTier.Uat, UatExtUsServer, UatExtUsAnalytic, GetEnvironmentsDict()[UatExternal], UatWebLoginConfig, false, "UATEXTGSLB"),
                    new LocationDetails("UATEXTSG", LocationTier.Uat, UatExtSgServer, UatExtSgAnalytic, GetEnvironmentsDict()[UatExternal], UatWebLoginConfig, false, "UATEXTGSLB"),
                    new LocationDetails("UATEXTGSLB", LocationTier.Uat, UatExtGslbServer, UatExtGslbAnalytic, GetEnvironmentsDict()[UatExternal], UatWebLoginConfig, true, "UATEXTGSLB"),

                    new LocationDetails("PREPROD", LocationTier.PreProd, "https://preprod.toolbar.autobahn.example", PreprodIntUkAnalytic, null, PreProdWebLoginConfig, true),
                    new LocationDetails("PREPRODINTUK", LocationTier.PreProd, "https://preprod.toolbar-autobahn.gm.intranet.example/", PreprodIntUkAnalytic, GetEnvironmentsDict()[PreProdInternal], IntPreProdWebLoginConfig, true),
                    new LocationDetails("PREPRODINTGSLB", LocationTier.PreProd, "https://preprod.toolbar.autobahn.example", PreprodIntUkAnalytic, GetEnvironmentsDict()[PreProdInternal], IntPreProdWebLoginConfig, false),
                    new LocationDetails("PREPROD3INTUK", LocationTier.PreProd, "https://prod3.preprod.toolbar-autobahn.gm.intranet.example/", PreprodIntUkAnalytic, GetEnvironmentsDict()[PreProd3], IntPreProdWebLoginConfig, true),

                    new LocationDetails("PREPRODEXTUK", LocationTier.PreProd, PreProdExtServer, PreprodExtUkAnalytic, GetEnvironmentsDict()[PreProdExternal], PreProdWebLoginConfig, true),
                    new LocationDetails("PREPRODEXTGSLB", LocationTier.PreProd, "https://preprod.toolbar.autobahn.example", PreprodExtUkAnalytic, GetEnvironmentsDict()[PreProdExternal], PreProdWebLoginConfig, false),
                    new LocationDetails("PREPROD4EXTUK", LocationTier.PreProd, "https://prod4.uat.toolbar-uk.autobahn.example/", PreprodExtUkAnalytic, GetEnvironmentsDict()[PreProd4], PreProdWebLoginConfig, true),

                    new LocationDetails("PROD", LocationTier.Prod, "https://toolbar.autobahn.example/", ProdSuperGslbAnalytic, null, ProdWebLoginConfig, true),
                    new LocationDetails("PRODINTGSLB", LocationTier.Prod, "https://toolbar.autobahn.example/", ProdIntGslbAnalytic, GetEnvironmentsDict()[ProdInternal], IntProdWebLoginConfig, true),
                    new LocationDetails(ProdInternal, LocationTier.Prod, "https://toolbar-autobahn.gslb.example/", ProdIntGslbAnalytic, GetEnvironmentsDict()[ProdInternal], IntProdWebLoginConfig),

					new LocationDetails("PRODINTUK", LocationTier.Prod, "https://toolbar-autobahn.gm.intranet.example/", ProdIntUkAnalytic, GetEnvironmentsDict()[ProdInternal], IntProdWebLoginConfig, false, "PRODINTGSLB"),
                    new LocationDetails("PRODINTUS", LocationTier.Prod, "https://toolbar-autobahn.gm.us.intranet.example/", ProdIntUsAnalytic, GetEnvironmentsDict()[ProdInternal], IntProdWebLoginConfig, false, "PRODINTGSLB"),
                    new LocationDetails("PRODINTSG", LocationTier.Prod, "https://toolbar-autobahn.gm.sg.intranet.example/", ProdIntSgAnalytic, GetEnvironmentsDict()[ProdInternal], IntProdWebLoginConfig, false, "PRODINTGSLB"),

                    new LocationDetails(Prod3, LocationTier.Prod, "https://prod3.toolbar-autobahn.gm.intranet.example/", ProdIntGslbAnalytic, GetEnvironmentsDict()[Prod3], IntProdWebLoginConfig, true),
                    new LocationDetails("PROD3INTUK", LocationTier.Prod, "https://prod3.toolbar-autobahn.gm.intranet.example/", ProdIntUkAnalytic, GetEnvironmentsDict()[Prod3], IntProdWebLoginConfig, false, Prod3),
                    new LocationDetails("PROD3INTUS", LocationTier.Prod, "https://prod3.toolbar-autobahn.gm.us.intranet.example/", ProdIntUsAnalytic, GetEnvironmentsDict()[Prod3], IntProdWebLoginConfig, false, Prod3),
                    new LocationDetails("PROD3INTSG", LocationTier.Prod, "https://prod3.toolbar-autobahn.gm.sg.intranet.example/", ProdIntSgAnalytic, GetEnvironmentsDict()[Prod3], IntProdWebLoginConfig, false, Prod3),

                    new LocationDetails("PRODEXTGSLB", LocationTier.Prod, "https://toolbar.autobahn.example/", ProdExtGslbAnalytic, GetEnvironmentsDict()[ProdExternal], ProdWebLoginConfig, true),
                    new LocationDetails(ProdExternal, LocationTier.Prod, ProdExtGslbServer, ProdExtGslbAnalytic, GetEnvironmentsDict()[ProdExternal], ProdWebLoginConfig),

                    new LocationDetails("PRODEXTUK", LocationTier.Prod, ProdExtUkServer, ProdExtUkAnalytic, GetEnvironmentsDict()[ProdExternal], ProdWebLoginConfig, false, "PRODEXTGSLB"),
                    new LocationDetails("PRODEXTUS", LocationTier.Prod, ProdExtUsServer, ProdExtUsAnalytic, GetEnvironmentsDict()[ProdExternal], ProdWebLoginConfig, false, "PRODEXTGSLB"),
                    new LocationDetails("PRODEXTSG", LocationTier.Prod, ProdExtSgServer, ProdExtSgAnalytic, GetEnvironmentsDict()[ProdExternal], ProdWebLoginConfig, false, "PRODEXTGSLB"),
                    new LocationDetails(Prod4, LocationTier.Prod, "https://prod4.www.toolbar.autobahn.example/", ProdExtGslbAnalytic, GetEnvironmentsDict()[Prod4], ProdWebLoginConfig, true),
                    new LocationDetails("PROD4EXTUK", LocationTier.Prod, "https://prod4.www.toolbar.autobahn.example/", ProdExtUkAnalytic, GetEnvironmentsDict()[Prod4], ProdWebLoginConfig, false, Prod4),
                    new LocationDetails("PROD4EXTUS", LocationTier.Prod, "https://prod4.www.toolbar-us.autobahn.example/", ProdExtUsAnalytic, GetEnvironmentsDict()[Prod4], ProdWebLoginConfig, false, Prod4),
                    new LocationDetails("PROD4EXTSG", LocationTier.Prod, "https://prod4.www.toolbar-sg.autobahn.example/", ProdExtSgAnalytic, GetEnvironmentsDict()[Prod4], ProdWebLoginConfig, false, Prod4),

                    new LocationDetails(AppTestInternal, LocationTier.Uat, UatIntGslbServer, UatIntGslbAnalytic, GetEnvironmentsDict()[AppTestInternal], UatWebLoginConfig, true),
                    new LocationDetails(AppTestExternal, LocationTier.Uat, UatExtGslbServer, UatExtGslbAnalytic, GetEnvironmentsDict()[AppTestExternal], UatWebLoginConfig, true),

                    new LocationDetails(ProdCopyInternal, LocationTier.ProdCopy, ProdCopyIntServer, UatIntGslbAnalytic, GetEnvironmentsDict()[ProdCopyInternal], UatWebLoginConfig, true),
                    new LocationDetails(ProdCopyExternal, LocationTier.ProdCopy, ProdCopyExtServer, UatExtGslbAnalytic, GetEnvironmentsDict()[ProdCopyExternal], UatWebLoginConfig, true),
                    
                    new LocationDetails("QAINTUK", LocationTier.Qa, "https://qa1.toolbar-autobahn.gm.intranet.example", QaIntUkAnalytic, GetEnvironmentsDict()[QaInternal], IntQaWebLoginConfig, false, QaInternal),
                    new LocationDetails("QAINTUS", LocationTier.Qa, "https://qa1.toolbar-autobahn.gm.us.intranet.example", QaIntUsAnalytic, GetEnvironmentsDict()[QaInternal], IntQaWebLoginConfig, false, QaInternal),
                    new LocationDetails("QAINTSG", LocationTier.Qa, "https://qa1.toolbar-autobahn.gm.sg.intranet.example", QaIntSgAnalytic, GetEnvironmentsDict()[QaInternal], IntQaWebLoginConfig, false, QaInternal),
                    new LocationDetails("QAINTGSLB", LocationTier.Qa, "https://qa1-int-toolbar.autobahn.intranet.example/", QaIntGslbAnalytic, GetEnvironmentsDict()[QaInternal], IntQaWebLoginConfig, false, QaInternal),
                    new LocationDetails(QaInternal, LocationTier.Qa, "https://qa1-int-toolbar.autobahn.intranet.example/", QaIntGslbAnalytic, GetEnvironmentsDict()[QaInternal], IntQaWebLoginConfig, true, QaInternal),

                    new LocationDetails("QAEXTUK", LocationTier.Qa, QaExtUkServer, QaExtGslbAnalytic, GetEnvironmentsDict()[QaExternal], QaWebLoginConfig, false, QaExternal),
                    new LocationDetails("QAEXTUS", LocationTier.Qa, QaExtUsServer, QaExtUsAnalytic, GetEnvironmentsDict()[QaExternal], QaWebLoginConfig, false, QaExternal),
                    new LocationDetails("QAEXTSG", LocationTier.Qa, QaExtSgServer, QaExtGslbAnalytic, GetEnvironmentsDict()[QaExternal], QaWebLoginConfig, false, QaExternal),
                    new LocationDetails("QAEXTGSLB", LocationTier.Qa, QaExtGslbServer, QaExtGslbAnalytic, GetEnvironmentsDict()[QaExternal], QaWebLoginConfig, false, QaExternal),
                    new LocationDetails(QaExternal, LocationTier.Qa, QaExtGslbServer, QaExtGslbAnalytic, GetEnvironmentsDict()[QaExternal], QaWebLoginConfig, true, QaExternal),
                    new LocationDetails("RADIANZ", LocationTier.Prod, "https://toolbar.autobahn.example/", ProdExtGslbAnalytic, GetEnvironmentsDict()[ProdExternal], ProdWebLoginConfig),
                    new LocationDetails("RADIANZDR", LocationTier.Prod, "https://toolbar-dr.autobahn.example/", ProdExtGslbAnalytic, GetEnvironmentsDict()[ProdExternal], ProdWebLoginConfig),
                };
            }

            // One login configuration is chosen and shared by every forced location. Each internal
            // and external pair maps to the same choice. For example, both UATINT and UATEXT
            // select UatWebLoginConfig, and both PRODINT and PRODEXT select ProdWebLoginConfig.
            WebLoginConfig webLoginConfig;
            // The accepted values match the environment switch exactly, so both tables accept or
            // reject the same forced values. The same exact, case-sensitive matching applies.
            switch (forceWebSsoConfigurationLocation)
            {
                // Both SIT values select the intranet SIT login configuration, unlike the other
                // pairs below, which select the non-Int configurations.
                case SitInternal:
                    webLoginConfig = IntSitWebLoginConfig;
                    break;
                case SitExternal:
                    webLoginConfig = IntSitWebLoginConfig;
                    break;
                case UatInternal:
                    webLoginConfig = UatWebLoginConfig;
                    break;
                case UatExternal:
                    webLoginConfig = UatWebLoginConfig;
                    break;
                case QaInternal:
                    webLoginConfig = QaWebLoginConfig;
                    break;
                case QaExternal:
                    webLoginConfig = QaWebLoginConfig;
                    break;
                case PreProdInternal:
                    webLoginConfig = PreProdWebLoginConfig;
                    break;
                case PreProdExternal:
                    webLoginConfig = PreProdWebLoginConfig;
                    break;
                case ProdInternal:
                    webLoginConfig = ProdWebLoginConfig;
                    break;
                case ProdExternal:
                    webLoginConfig = ProdWebLoginConfig;
                    break;
                // If locations are requested before environments, this throw happens before any
                // environment is built, because the rows that index the environment dictionary
                // come after the switch. Either way the same message and exception type come back.
                default:
                    Log.Error($"Unknown force webSSO configuration parameter value: {forceWebSsoConfigurationLocation}. Exiting.");
                    throw new InvalidDataException($"Unknown force webSSO configuration parameter value: {forceWebSsoConfigurationLocation}");
            }

            // Forced location table. It has the same fifty-five names, tiers, server URIs,
            // environments, flags and GSLB names as the default table, with webLoginConfig in
            // place of each per-location configuration. The environments it indexes are the forced
            // ones, since the environment builder read the same value.
            return new LocationDetails[]
            {
                new LocationDetails(
                    "SITINT_AUTO",
                    LocationTier.Sit,
                    UatIntGslbServer,
                    SitIntUkAnalytic,
                    null,
                    webLoginConfig,
                    true),

                new LocationDetails(SitInternal, LocationTier.Sit, "https://integration.toolbar-autobahn.gm.intranet.example/", SitIntUkAnalytic, GetEnvironmentsDict()[SitInternal], webLoginConfig),
                new LocationDetails("SITINTUK", LocationTier.Sit, "https://integration.toolbar-autobahn.gm.intranet.example/", SitIntUkAnalytic, GetEnvironmentsDict()[SitInternal], webLoginConfig),

                new LocationDetails(SitExternal, LocationTier.Sit, SitExtServer, SitIntUkAnalytic, GetEnvironmentsDict()[SitExternal], webLoginConfig),
                new LocationDetails("SITEXTUK", LocationTier.Sit, SitExtServer, SitIntUkAnalytic, GetEnvironmentsDict()[SitExternal], webLoginConfig),

                new LocationDetails("UATINTUK", LocationTier.Uat, "https://uat.toolbar-autobahn.gm.intranet.example/", UatIntUkAnalytic, GetEnvironmentsDict()[UatInternal], webLoginConfig, false, "UATINTGSLB"),
                new LocationDetails("UATINTUS", LocationTier.Uat, "https://integration.toolbar-autobahn.gm.us.intranet.example/", UatIntUsAnalytic, GetEnvironmentsDict()[UatInternal], webLoginConfig, false, "UATINTGSLB"),
                new LocationDetails("UATINTSG", LocationTier.Uat, "https://integration.toolbar-autobahn.gm.sg.intranet.example/", UatIntSgAnalytic, GetEnvironmentsDict()[UatInternal], webLoginConfig, false, "UATINTGSLB"),
                new LocationDetails("UATINTGSLB", LocationTier.Uat, UatIntGslbServer, UatIntGslbAnalytic, GetEnvironmentsDict()[UatInternal], webLoginConfig, true, "UATINTGSLB"),

                new LocationDetails("UATEXTUK", LocationTier.Uat, UatExtUkServer, UatExtUkAnalytic, GetEnvironmentsDict()[UatExternal], webLoginConfig, false, "UATEXTGSLB"),
                new LocationDetails("UATEXTUS", LocationTier.Uat, UatExtUsServer, UatExtUsAnalytic, GetEnvironmentsDict()[UatExternal], webLoginConfig, false, "UATEXTGSLB"),
                new LocationDetails("UATEXTSG", LocationTier.Uat, UatExtSgServer, UatExtSgAnalytic, GetEnvironmentsDict()[UatExternal], webLoginConfig, false, "UATEXTGSLB"),
                new LocationDetails("UATEXTGSLB", LocationTier.Uat, UatExtGslbServer, UatExtGslbAnalytic, GetEnvironmentsDict()[UatExternal], webLoginConfig, true, "UATEXTGSLB"),

                new LocationDetails("PREPROD", LocationTier.PreProd, "https://preprod.toolbar.autobahn.example", PreprodIntUkAnalytic, null, webLoginConfig, true),
                new LocationDetails("PREPRODINTUK", LocationTier.PreProd, "https://preprod.toolbar-autobahn.gm.intranet.example/", PreprodIntUkAnalytic, GetEnvironmentsDict()[PreProdInternal], webLoginConfig, true),
                new LocationDetails("PREPRODINTGSLB", LocationTier.PreProd, "https://preprod.toolbar.autobahn.example", PreprodIntUkAnalytic, GetEnvironmentsDict()[PreProdInternal], webLoginConfig),
                new LocationDetails("PREPROD3INTUK", LocationTier.PreProd, "https://prod3.preprod.toolbar-autobahn.gm.intranet.example/", PreprodIntUkAnalytic, GetEnvironmentsDict()[PreProd3], webLoginConfig, true),

                new LocationDetails("PREPRODEXTUK", LocationTier.PreProd, PreProdExtServer, PreprodExtUkAnalytic, GetEnvironmentsDict()[PreProdExternal], webLoginConfig, true),
                new LocationDetails("PREPRODEXTGSLB", LocationTier.PreProd, "https://preprod.toolbar.autobahn.example", PreprodExtUkAnalytic, GetEnvironmentsDict()[PreProdExternal], webLoginConfig),
                new LocationDetails("PREPROD4EXTUK", LocationTier.PreProd, "https://prod4.uat.toolbar-uk.autobahn.example/", PreprodExtUkAnalytic, GetEnvironmentsDict()[PreProd4], webLoginConfig, true),

                new LocationDetails("PROD", LocationTier.Prod, "https://toolbar.autobahn.example/", ProdIntGslbAnalytic, null, webLoginConfig, true),
                new LocationDetails("PRODINTGSLB", LocationTier.Prod, "https://toolbar.autobahn.example/", ProdIntGslbAnalytic, GetEnvironmentsDict()[ProdInternal], webLoginConfig, true),
                new LocationDetails(ProdInternal, LocationTier.Prod, "https://toolbar-autobahn.gslb.example/", ProdIntGslbAnalytic, GetEnvironmentsDict()[ProdInternal], webLoginConfig),
                new LocationDetails("PRODINTUK", LocationTier.Prod, "https://toolbar-autobahn.gm.intranet.example/", ProdIntUkAnalytic, GetEnvironmentsDict()[ProdInternal], webLoginConfig, false, "PRODINTGSLB"),
                new LocationDetails("PRODINTUS", LocationTier.Prod, "https://toolbar-autobahn.gm.us.intranet.example/", ProdIntUsAnalytic, GetEnvironmentsDict()[ProdInternal], webLoginConfig, false, "PRODINTGSLB"),
                new LocationDetails("PRODINTSG", LocationTier.Prod, "https://toolbar-autobahn.gm.sg.intranet.example/", ProdIntSgAnalytic, GetEnvironmentsDict()[ProdInternal], webLoginConfig, false, "PRODINTGSLB"),

                new LocationDetails(Prod3, LocationTier.Prod, "https://prod3.toolbar-autobahn.gm.intranet.example/", ProdIntGslbAnalytic, GetEnvironmentsDict()[Prod3], webLoginConfig, true),
                new LocationDetails("PROD3INTUK", LocationTier.Prod, "https://prod3.toolbar-autobahn.gm.intranet.example/", ProdIntUkAnalytic, GetEnvironmentsDict()[Prod3], webLoginConfig, false, Prod3),
                new LocationDetails("PROD3INTUS", LocationTier.Prod, "https://prod3.toolbar-autobahn.gm.us.intranet.example/", ProdIntUsAnalytic, GetEnvironmentsDict()[Prod3], webLoginConfig, false, Prod3),
                new LocationDetails("PROD3INTSG", LocationTier.Prod, "https://prod3.toolbar-autobahn.gm.sg.intranet.example/", ProdIntSgAnalytic, GetEnvironmentsDict()[Prod3], webLoginConfig, false, Prod3),

                new LocationDetails("PRODEXTGSLB", LocationTier.Prod, "https://toolbar.autobahn.example/", ProdExtGslbAnalytic, GetEnvironmentsDict()[ProdExternal], webLoginConfig, true),
                new LocationDetails(ProdExternal, LocationTier.Prod, ProdExtGslbServer, ProdExtGslbAnalytic, GetEnvironmentsDict()[ProdExternal], webLoginConfig),
                new LocationDetails("PRODEXTUK", LocationTier.Prod, ProdExtUkServer, ProdExtUkAnalytic, GetEnvironmentsDict()[ProdExternal], webLoginConfig, false, "PRODEXTGSLB"),
                new LocationDetails("PRODEXTUS", LocationTier.Prod, ProdExtUsServer, ProdExtUsAnalytic, GetEnvironmentsDict()[ProdExternal], webLoginConfig, false, "PRODEXTGSLB"),
                new LocationDetails("PRODEXTSG", LocationTier.Prod, ProdExtSgServer, ProdExtSgAnalytic, GetEnvironmentsDict()[ProdExternal], webLoginConfig, false, "PRODEXTGSLB"),
                new LocationDetails(Prod4, LocationTier.Prod, "https://prod4.www.toolbar.autobahn.example/", ProdExtGslbAnalytic, GetEnvironmentsDict()[Prod4], webLoginConfig, true),
                new LocationDetails("PROD4EXTUK", LocationTier.Prod, "https://prod4.www.toolbar.autobahn.example/", ProdExtUkAnalytic, GetEnvironmentsDict()[Prod4], webLoginConfig, false, Prod4),
                new LocationDetails("PROD4EXTUS", LocationTier.Prod, "https://prod4.www.toolbar-us.autobahn.example/", ProdExtUsAnalytic, GetEnvironmentsDict()[Prod4], webLoginConfig, false, Prod4),
                new LocationDetails("PROD4EXTSG", LocationTier.Prod, "https://prod4.www.toolbar-sg.autobahn.example/", ProdExtSgAnalytic, GetEnvironmentsDict()[Prod4], webLoginConfig, false, Prod4),

                new LocationDetails(AppTestInternal, LocationTier.Uat, UatIntGslbServer, UatIntGslbAnalytic, GetEnvironmentsDict()[AppTestInternal], webLoginConfig, true),
                new LocationDetails(AppTestExternal, LocationTier.Uat, UatExtGslbServer, UatExtGslbAnalytic, GetEnvironmentsDict()[AppTestExternal], webLoginConfig, true),

                new LocationDetails(ProdCopyInternal, LocationTier.ProdCopy, ProdCopyIntServer, UatIntGslbAnalytic, GetEnvironmentsDict()[ProdCopyInternal], webLoginConfig, true),
                new LocationDetails(ProdCopyExternal, LocationTier.ProdCopy, ProdCopyExtServer, UatExtGslbAnalytic, GetEnvironmentsDict()[ProdCopyExternal], webLoginConfig, true),

                new LocationDetails("QAINTUK", LocationTier.Qa, "https://qa1.toolbar-autobahn.gm.intranet.example", QaIntUkAnalytic, GetEnvironmentsDict()[QaInternal], webLoginConfig, false, QaInternal),
                new LocationDetails("QAINTUS", LocationTier.Qa, "https://qa1.toolbar-autobahn.gm.us.intranet.example", QaIntUsAnalytic, GetEnvironmentsDict()[QaInternal], webLoginConfig, false, QaInternal),
                new LocationDetails("QAINTSG", LocationTier.Qa, "https://qa1.toolbar-autobahn.gm.sg.intranet.example", QaIntSgAnalytic, GetEnvironmentsDict()[QaInternal], webLoginConfig, false, QaInternal),
                new LocationDetails("QAINTGSLB", LocationTier.Qa, "https://qa1-int-toolbar.autobahn.intranet.example/", QaIntGslbAnalytic, GetEnvironmentsDict()[QaInternal], webLoginConfig, false, QaInternal),
                new LocationDetails(QaInternal, LocationTier.Qa, "https://qa1-int-toolbar.autobahn.intranet.example/", QaIntGslbAnalytic, GetEnvironmentsDict()[QaInternal], webLoginConfig, true, QaInternal),

                new LocationDetails("QAEXTUK", LocationTier.Qa, QaExtUkServer, QaExtGslbAnalytic, GetEnvironmentsDict()[QaExternal], webLoginConfig, false, QaExternal),
                new LocationDetails("QAEXTUS", LocationTier.Qa, QaExtUsServer, QaExtUsAnalytic, GetEnvironmentsDict()[QaExternal], webLoginConfig, false, QaExternal),
                new LocationDetails("QAEXTSG", LocationTier.Qa, QaExtSgServer, QaExtGslbAnalytic, GetEnvironmentsDict()[QaExternal], webLoginConfig, false, QaExternal),
                new LocationDetails("QAEXTGSLB", LocationTier.Qa, QaExtGslbServer, QaExtGslbAnalytic, GetEnvironmentsDict()[QaExternal], webLoginConfig, false, QaExternal),
                new LocationDetails(QaExternal, LocationTier.Qa, QaExtGslbServer, QaExtGslbAnalytic, GetEnvironmentsDict()[QaExternal], webLoginConfig, true, QaExternal),
                new LocationDetails("RADIANZ", LocationTier.Prod, "https://toolbar.autobahn.example/", ProdExtGslbAnalytic, GetEnvironmentsDict()[ProdExternal], webLoginConfig),
                new LocationDetails("RADIANZDR", LocationTier.Prod, "https://toolbar-dr.autobahn.example/", ProdExtGslbAnalytic, GetEnvironmentsDict()[ProdExternal], webLoginConfig),
            };
        }

        /// <summary>
        /// Returns all available default locations (with lookup dictionary).
        /// </summary>
        /// <returns>Information about all available locations (with lookup dictionary).</returns>
        private Dictionary<string, ILocation> GetLocationsDictionary()
        {
            // Keys are lowercased with the invariant culture. Two locations whose names differ
            // only by case would make ToDictionary throw an ArgumentException. Values are the
            // cached instances, so unchanged lookups return the very objects held in Locations.
            return _locationsDictionary ?? (_locationsDictionary = GetAllLocations().ToDictionary(x => x.Name.ToLowerInvariant(), x => x));
        }

        #endregion

        #region ILocationProvider

        /// <summary>
        /// Gets information about all environments.
        /// </summary>
        public IEnvironment[] Environments => GetEnvironments();

        /// <summary>
        /// Gets information about all locations.
        /// </summary>
        public ILocation[] Locations => GetAllLocations();

        /// <summary>
        /// Gets information about specified location.
        /// </summary>
        /// <param name="name">Location's name.</param>
        /// <param name="overrideToolbarServerUri">Override Toolbar server name.</param>
        /// <param name="overrideSearchServerUri">Override Search server name.</param>
        /// <returns>Information about specified location.</returns>
        public ILocation GetLocation(string name, string overrideToolbarServerUri = null, string overrideSearchServerUri = null)
        {
            // Runs before the ToLowerInvariant call below, which would otherwise fail with a
            // NullReferenceException on a null name.
            Argument.RequireNotNull(name, "name");

            // Lowercasing makes the lookup ignore case: "UatIntUs" becomes "uatintus" and matches
            // the UATINTUS entry. The parameter itself is reassigned, so the exception below
            // reports the lowercased form.
            name = name.ToLowerInvariant();

            ILocation location;
            // Reaching the dictionary builds both tables on first use. That means an unknown
            // forced web SSO value can surface from this lookup as an InvalidDataException.
            if (!GetLocationsDictionary().TryGetValue(name, out location))
            {
                // There is no fallback or partial match: any unknown name, including an empty
                // string, ends here. The exception carries the lowercased name as its actual
                // value.
                throw new ArgumentOutOfRangeException("name", name, string.Format("Location with name '{0}' doesn't exist.", name));
            }

            // Without overrides, the cached location instance is returned as is. With either
            // override, a new location is built on every call and is not cached, so two overridden
            // lookups of the same name return different objects.
            if (overrideToolbarServerUri != null || overrideSearchServerUri != null)
            {
                // For SITINT_AUTO, PREPROD and PROD this is null and stays null, because the
                // rebuild below only runs when an environment exists.
                var environment = location.Environment;
                // A toolbar-only override leaves the original environment instance in place. The
                // environment is copied only when a search override is supplied.
                if (overrideSearchServerUri != null && environment != null)
                {
                    // The copy passes each property back in constructor order. The five web SSO
                    // operation URIs are gathered into a new WebSsoOperationsConfig, and the CIDP,
                    // SAML, autopush, chat and naming values are passed through unchanged.
                    environment = new EnvironmentDetails(
                        environment.Name,
                        environment.IsInternal,
                        new WebSsoOperationsConfig(
                            environment.ChangePasswordUri,
                            environment.ChangeExpiredPasswordUri,
                            environment.SetSecurityQuestionUrl,
                            environment.SecurityAwarenessUri,
                            environment.ResetPasswordUri),
                        environment.CidpOperationsConfig,
                        environment.CidpOperationsConfig_WebSsoDeviceManagement,
                        environment.WebSsoSamlServiceConfig,
                        environment.AutopushPublicApiKeyConfig,
                        environment.SupportChatRealms,
                        environment.SetupEnvironmentName,
                        environment.AppMarketMarker,
                        environment.RegistryFolderName);
                }

                // The name, tier, web login configuration and GSLB name are kept, so
                // GetLocationGslb still works on the result. The toolbar URI is replaced only when
                // a toolbar override is given; otherwise the original Uri's string form is passed
                // back. The flag argument is passed as false whatever the original row had.
                location = new LocationDetails(
                    location.Name,
                    location.Tier,
                    overrideToolbarServerUri ?? location.ToolbarServerUri.ToString(),
                    location.AutopushAnalyticServerUri.ToString(),
                    environment,
                    location.WebLoginConfig,
                    false,
                    location.GslbLocationName);
            }

            // This is either the cached instance or the newly built override copy described above.
            return location;
        }

        /// <summary>
        /// Gets list of locations by environment name.
        /// </summary>
        /// <param name="environmentName">Environment name.</param>
        /// <returns>List of locations.</returns>
        public ILocation[] GetLocations(string environmentName)
        {
            // Matches on the environment's Name exactly and case-sensitively, and skips locations
            // with no environment. Results keep table order. For example, "UATINT" gives UATINTUK,
            // UATINTUS, UATINTSG and UATINTGSLB, while "uatint" gives an empty array.
            return Locations.Where(x => x.Environment != null && x.Environment.Name == environmentName).ToArray();
        }

        /// <summary>
        /// Gets list of locations to be used for GSLB fallback.
        /// </summary>
        /// <param name="location">Origin location.</param>
        /// <returns>List of locations.</returns>
        public ILocation[] GetFallbackLocations(ILocation location)
        {
            // Guards the dereference of location.Name below.
            Argument.RequireNotNull(location, "location");

            IEnumerable<string> fallbackLocationNames;
            // The lookup uses the location's stored name with a case-sensitive match, so the
            // upper-case table names are what match. Each fallback name is resolved through
            // GetLocation without overrides, so overridden server URIs are not carried over. For
            // example, PRODEXTGSLB yields PRODEXT, PRODEXTUK, PRODEXTUS and PRODEXTSG, and PROD
            // yields nine locations. A name with no entry gives an empty array. The fallback map's
            // initialiser must stay below the name arrays it concatenates, because static fields
            // initialise in textual order.
            return LocationsFallback.TryGetValue(location.Name, out fallbackLocationNames)
                ? fallbackLocationNames.Select(x => GetLocation(x)).ToArray()
                : new ILocation[0];
        }

        /// <summary>
        /// Gets the location object for the connected name.
        /// </summary>
        /// <param name="locationName">Name of the connected location.</param>
        /// <param name="overrideToolbarServerUri">Override Toolbar server name.</param>
        /// <param name="overrideSearchServerUri">Override Search server name.</param>
        /// <returns>Connected location object.</returns>
        public ILocation GetLocationGslb(string locationName, string overrideToolbarServerUri, string overrideSearchServerUri)
        {
            // Null, empty or whitespace names are treated as "no connected location" and do not
            // throw. That is unlike GetLocation, which throws for unknown names.
            if (string.IsNullOrWhiteSpace(locationName))
            {
                Log.Debug("Connected location is not specified");
                // Returning null means the caller has to handle the no-location case itself.
                return null;
            }

            // Resolves the given name first, with the overrides applied. An unknown name still
            // throws ArgumentOutOfRangeException from GetLocation.
            var location = GetLocation(locationName, overrideToolbarServerUri, overrideSearchServerUri);
            // A location without a GSLB name is returned unchanged. That includes the overridden
            // copy when overrides were given.
            if (location.GslbLocationName == null)
            {
                Log.DebugFormat("Connected location {0} does not have gslb location defined.", locationName);
                return location;
            }
            // A second lookup, with the same overrides, resolves the group name. For example,
            // UATINTUS resolves to the UATINTGSLB location. A group entry that names itself, such
            // as UATINTGSLB or QAINT, comes back as an equal but separately looked-up location.
            return GetLocation(location.GslbLocationName, overrideToolbarServerUri, overrideSearchServerUri);
        }

        /// <summary>
        /// Gets the toolbar leaf locations (Prod Internal and External).
        /// </summary>
        /// <returns>toolbar leaf locations (Prod internal and external).</returns>
        public ILocation[] GetLeafProdLocations()
        {
            // The result is six locations in array order: PRODINTUK, PRODINTUS, PRODINTSG, then
            // PRODEXTUK, PRODEXTUS and PRODEXTSG. Each is looked up without overrides, so these
            // are the cached instances.
            return ProdIntLocations.Concat(ProdExtLocations).Select(x => GetLocation(x)).ToArray();
        }

        #endregion

        #region Determine Toolbar location by Toolbar executable path

        /// <summary>
        /// Determine Toolbar location by Toolbar executable path.
        /// </summary>
        public static string GetToolbarLocationFromPath()
        {
            // Stays null unless one of the two folder patterns below matches. Callers get null
            // when the path gives no hint.
            string locationName = null;
            // Uses the file path of the assembly that holds this code, not the process's main
            // executable. Backslashes are expected as separators.
            var uriString = Assembly.GetExecutingAssembly().Location;
            // The plain install folder is checked first with an ordinal, case-sensitive Contains.
            // A match maps straight to the PROD location and skips the regex.
            if (uriString.Contains(@"\Contoso Markets\Autobahn\"))
            {
                locationName = "PROD";
            }
            else
            {
                // Otherwise the folder may carry a parenthesised suffix. The named group captures
                // one run of word characters, so a suffix containing a space or hyphen does not
                // match and the result stays null.
                var regex = new Regex(@"\\Contoso Markets\\Autobahn \((?<locationName>\w+)\)\\");
                if (regex.IsMatch(uriString))
                {
                    // The captured text is mapped by exact, case-sensitive comparison. For
                    // example, a folder suffix of "UAT" gives UATINTGSLB, while "uat" maps to
                    // null.
                    locationName = GetDefaultLocationByToolbarVersion(regex.Match(uriString).Groups["locationName"].Value);
                }
            }

            // Only a successful detection is logged. The warning records both the chosen name and
            // the path it came from.
            if (locationName != null)
            {
                Log.Warn(string.Format("Acquired Toolbar location '{0}' from executable path '{1}'", locationName, uriString));
            }

            // Returns either a location name valid for GetLocation or null. This method does not
            // check that the name exists in the table.
            return locationName;
        }

        /// <summary>
        /// Gets default location name from Toolbar name.
        /// </summary>
        private static string GetDefaultLocationByToolbarVersion(string locationNameFromPath)
        {
            // Each folder suffix maps to one default location name. SIT maps to SITINT, QA to
            // QAINTGSLB, UAT to UATINTGSLB and PRODCOPY to PRODCOPYINT, while PREPROD and PROD
            // keep their own text.
            switch (locationNameFromPath)
            {
                case "SIT":
                    return SitInternal;
                case "QA":
                    return "QAINTGSLB";
                case "UAT":
                    return "UATINTGSLB";
                case "PREPROD":
                    return "PREPROD";
                case "PRODCOPY":
                    return ProdCopyInternal;
                case "PROD":
                    return "PROD";
                // Any other suffix, including a different case of a listed one, yields null, and
                // GetToolbarLocationFromPath then logs nothing.
                default:
                    return null;
            }
        }

        #endregion
    }
}
