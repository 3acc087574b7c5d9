using Common.Logging;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using System;
using System.Net;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Represents browser host settings.
    /// Implemented as replacement of autofac name-parameter for new browser
    /// </summary>
    public sealed class WebBrowserHostSettings
    {
        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostSettings>();

        private WebBrowserHostSettings()
        {
        }

        #region Properties

        /// <summary>
        /// Gets synapse settings.
        /// </summary>
        public WebBrowserSynapseSettings SynapseSettings { get; private set; }

        /// <summary>
        /// Gets interop settings.
        /// </summary>
        public WebBrowserInteropSettings InteropSettings { get; private set; }

        /// <summary>
        /// Gets proxy settings.
        /// </summary>
        public ProxySettings ProxySettings { get; private set; }

        /// <summary>
        /// Gets RAM watching settings
        /// </summary>
        public RamWatchingSettings RamWatchingSettings { get; private set; }

        /// <summary>
        /// Gets cache directory.
        /// </summary>
        public string CacheDirectory { get; private set; }

        /// <summary>
        /// Gets automation port.
        /// </summary>
        public int AutomationPort { get; private set; }

        /// <summary>
        /// Gets user data path
        /// </summary>
        public string UserDataPath { get; private set; }

        /// <summary>
        /// Gets values indicating that currently iwa is disabled.
        /// </summary>
        /// <remarks>
        /// Need for switching iwa add spnego on the fly.
        /// </remarks>
        public bool DisableIWA { get; private set; }

        /// <summary>
        /// Gets values indicating that currently the spell check is disabled.
        /// </summary>
        public bool DisableSpellCheck { get; private set; }

        /// <summary>
        /// Gets the locations addresses for geolocation service.
        /// </summary>
        public string[] LocationAddresses { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the setting which allows to change process[containing browser] process priority is enabled.
        /// </summary>
        /// <value>true if needs to change process priority, otherwise false.</value>
        public bool ChangeProcessPriorityOnPopupOpening { get; private set; }

        /// <summary>
        /// Gets the web analytic tracker source.
        /// </summary>
        public string WebAnalyticTrackerSource { get; set; }

        /// <summary>
        /// Gets a value indicating whether JS-API analytics are enabled. 
        /// </summary>
        public bool JsApiAnalyticsEnabled { get; private set; }

        public bool DisableEcoMode { get; private set; }

        public bool IsWebSsoAvailable { get; private set; }

        public bool IsCidpAvailable { get; private set; }
        #endregion

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="dto">The DTO.</param>
        /// <returns>An instance.</returns>
        public static WebBrowserHostSettings FromDto(WebBrowserHostSettingsDto dto)
        {
            Log.DebugFormat("Converting settings from dto");
            // Every property is set only here, so an instance is fixed once built.
            // WebAnalyticTrackerSource is the exception, since its setter is public and callers
            // may change it later.
            var settings = new WebBrowserHostSettings
            {
                CacheDirectory = dto.CacheDirectory,
                ProxySettings = GetProxySettings(dto),
                SynapseSettings = GetSynapseSettings(dto),
                InteropSettings = WebBrowserInteropSettings.FromDto(dto.InteropSettings),
                RamWatchingSettings = RamWatchingSettings.FromDto(dto.RamWatchingSettingsDto),
                AutomationPort = dto.AutomationPort,
                DisableIWA = dto.DisableIWA,
                DisableSpellCheck = dto.DisableSpellCheck,
                LocationAddresses = dto.LocationAddresses,
                ChangeProcessPriorityOnPopupOpening = dto.ChangeProcessPriorityOnPopupOpening,
                UserDataPath = dto.UserDataPath,
                WebAnalyticTrackerSource = dto.WebAnalyticTrackerSource,
                JsApiAnalyticsEnabled = dto.JsApiAnalyticsEnabled,
                DisableEcoMode = dto.DisableEcoMode,
                IsCidpAvailable = dto.IsCidpAvailable,
                IsWebSsoAvailable = dto.IsWebSsoAvailable,
            };

            // This relies on ToString. That method leaves out the RAM watching, location, spell
            // check, user path and availability flags, so those values never reach the trace log.
            Log.TraceFormat("Settings converted from dto: {0}", settings);

            return settings;
        }

        private static WebBrowserSynapseSettings GetSynapseSettings(WebBrowserHostSettingsDto dto)
        {
            return WebBrowserSynapseSettings.FromDto(dto.SynapseSettings);
        }

        private static ProxySettings GetProxySettings(WebBrowserHostSettingsDto dto)
        {
            ProxySettings proxySettings;

            // The proxy type in the DTO decides the outcome, and dto.ProxySettings is read only
            // for Manual. A None or System type with details attached still ignores those details.
            switch (dto.ProxyType)
            {
                case WebBrowserProxyType.None:
                    proxySettings = ProxySettings.None;
                    break;

                case WebBrowserProxyType.System:
                    proxySettings = ProxySettings.System;
                    break;

                case WebBrowserProxyType.Manual:
                    // A Manual type with no details falls back to the system proxy and logs a
                    // warning instead of failing. A value outside the enum is the only case that
                    // throws.
                    if (dto.ProxySettings == null)
                    {
                        Log.WarnFormat("Proxy type is Manual, but proxy settings are not provided");
                        proxySettings = ProxySettings.System;
                    }
                    else
                    {
                        // This may be null when the user name or password is missing. The proxy is
                        // then built without credentials.
                        var credentials = GetProxyCredential(dto.ProxySettings);
                        var proxyDetails = new ProxyDetails(new Uri(dto.ProxySettings.Address), credentials);
                        proxySettings = new ProxySettings(ProxySettingsType.Manual, proxyDetails);
                    }
                    break;

                default:
                    // An enum member added to WebBrowserProxyType without a case here makes the
                    // whole settings conversion throw.
                    throw new NotSupportedException();
            }

            return proxySettings;
        }

        private static NetworkCredential GetProxyCredential(WebBrowserProxySettingsDto dto)
        {
            NetworkCredential credentials = null;
            // Credentials are built only when both the user name and the encrypted password are
            // non-empty. Having just one of them is treated the same as having neither.
            if (!string.IsNullOrEmpty(dto.UserName) && !string.IsNullOrEmpty(dto.EncryptedPassword))
            {
                // The user name is passed as the second argument to Decrypt, so decryption depends
                // on that exact value. Changing the user name without re-encrypting the password
                // changes the result.
                var password = StringEncryptor.Decrypt(dto.EncryptedPassword, dto.UserName);

                credentials = new NetworkCredential(dto.UserName, password);

                // An empty domain leaves the credential's Domain at its default rather than
                // setting an empty string.
                if (!string.IsNullOrEmpty(dto.Domain))
                {
                    credentials.Domain = dto.Domain;
                }
            }

            return credentials;
        }

        /// <summary>
        /// Gets string representation of object
        /// </summary>
        /// <returns>
        /// Settings values
        /// </returns>
        public override string ToString()
        {
            string result =
                $"{nameof(SynapseSettings)}: {SynapseSettings}, " +
                $"{nameof(InteropSettings)}: {InteropSettings}, " +
                $"{nameof(ProxySettings)}: {ProxySettings}, " +
                $"{nameof(CacheDirectory)}: {CacheDirectory}, " +
                $"{nameof(AutomationPort)}: {AutomationPort}, " +
                $"{nameof(DisableIWA)}: {DisableIWA}, " +
                $"{nameof(WebAnalyticTrackerSource)}: {WebAnalyticTrackerSource}";

            return result;
        }
    }
}
