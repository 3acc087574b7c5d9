/*
 * Loads and saves proxy settings, letting command-line arguments override what is stored. Loading
 * checks for a command-line proxy type first and reads the stored SerializableProxySettings only
 * when none is given. Saving always converts the settings and writes them through the settings
 * provider, whatever the command line holds. The two static conversions mirror each other: the
 * address is reduced to host and port, and the password is encrypted and decrypted with the user
 * name as the second argument.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.Settings;
using System;
using System.Net;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.Proxy
{
    internal class ProxySettingsRepository : IProxySettingsRepository
    {
        private static readonly ILog Log = LogManager.GetLogger<ProxySettingsRepository>();

        private readonly ISettingsProvider _settingsProvider;
        private readonly ICommandLineArguments _commandLineArguments;

        public ProxySettingsRepository(ISettingsProvider settingsProvider, ICommandLineArguments commandLineArguments)
        {
            _settingsProvider = settingsProvider;
            _commandLineArguments = commandLineArguments;
        }

        /// <summary>
        /// Command-line proxy settings take precedence and are never read from or written to
        /// storage here.
        /// </summary>
        public async Task<ProxySettings> LoadProxySettingsAsync()
        {
            Log.DebugFormat("Loading proxy settings.");
            // The presence of a proxy type alone chooses the command-line path, so stored settings
            // are not read even when the other proxy arguments are missing.
            if (_commandLineArguments.ProxyType.HasValue)
            {
                return CreateProxySettingsFromCommandLine();
            }

            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // captured context.
            ProxySettings result = FromSerializable(await _settingsProvider.GetSettingsAsync<SerializableProxySettings>().ConfigureAwait(false));

            Log.DebugFormat("Loaded proxy settings: {0}.", result);

            return result;
        }

        private ProxySettings CreateProxySettingsFromCommandLine()
        {
            Log.InfoFormat("Proxy settings were passed through command line");

            var proxySettingsType = _commandLineArguments.ProxyType.Value;
            // Any type other than Manual yields settings with null details, so the URL and
            // credential arguments are ignored for those types.
            if (proxySettingsType != ProxySettingsType.Manual)
            {
                return new ProxySettings(proxySettingsType, null);
            }

            NetworkCredential credential = null;
            // Credentials are built only when a user name is given; an empty name means no
            // credential.
            if (!string.IsNullOrEmpty(_commandLineArguments.ProxyUserName))
            {
                credential = new NetworkCredential(
                    _commandLineArguments.ProxyUserName,
                    _commandLineArguments.ProxyPassword,
                    _commandLineArguments.ProxyDomain);
            }

            // For a custom type the proxy URL argument must be present and a valid absolute URI,
            // or Uri throws.
            return new ProxySettings(proxySettingsType,
                    new ProxyDetails(new Uri(_commandLineArguments.ProxyUrl), credential));
        }

        public async Task SaveProxySettingsAsync(ProxySettings proxySettings)
        {
            Log.DebugFormat("Saving proxy settings: {0}.",proxySettings);
            
            SerializableProxySettings serializableProxySettings = ToSerializable(proxySettings);
            // This write happens even when the loaded settings came from the command line.
            await _settingsProvider.SaveSettingsAsync(serializableProxySettings).ConfigureAwait(false);

            Log.InfoFormat("Saved proxy settings: {0}.", serializableProxySettings);
        }

        /// <summary>
        /// Non-custom types drop any stored host, port and credential.
        /// </summary>
        private static ProxySettings FromSerializable(SerializableProxySettings serializableProxySettings)
        {
            if (serializableProxySettings.Type != ProxySettingsType.Manual)
            {
                return new ProxySettings(serializableProxySettings.Type, null);
            }

            // The stored UseCredential flag, not whether a user name is present, decides if a
            // credential is built. The password is decrypted with the stored user name, which must
            // equal the one ToSerializable passed when encrypting.
            NetworkCredential credential = serializableProxySettings.UseCredential ? new NetworkCredential
            {
                UserName = serializableProxySettings.UserName,
                Domain = serializableProxySettings.Domain,
                Password = StringEncryptor.Decrypt(serializableProxySettings.Password,
                    serializableProxySettings.UserName)
            } : null;

            var builder = new UriBuilder
            {
                Host = serializableProxySettings.Host,
                Port = serializableProxySettings.Port
            };
            return new ProxySettings(serializableProxySettings.Type, new ProxyDetails(builder.Uri, credential));
        }

        private static SerializableProxySettings ToSerializable(ProxySettings proxySettings)
        {
            var serializableProxySettings = new SerializableProxySettings
            {
                Type = proxySettings.Type
            };

            // Settings without details, such as non-custom types, store only the type.
            if (proxySettings.Details == null)
            {
                return serializableProxySettings;
            }

            // A null address leaves Host and Port at their default values in the serialized
            // object.
            Uri address = proxySettings.Details.Address;
            if (address != null)
            {
                // Only the host and port are kept, so any path or non-default scheme in the
                // address is lost on a save and load round trip.
                serializableProxySettings.Host = address.Host;
                serializableProxySettings.Port = address.Port;
            }

            NetworkCredential credential = proxySettings.Details.Credential;
            if (credential != null)
            {
                serializableProxySettings.UseCredential = true;
                serializableProxySettings.UserName = credential.UserName;
                serializableProxySettings.Domain = credential.Domain;
                // The user name is passed along with the password, matching the Decrypt call in
                // FromSerializable, so changing either call alone breaks reading saved passwords.
                serializableProxySettings.Password = StringEncryptor.Encrypt(credential.Password,
                    credential.UserName);
            }
            else
            {
                // Setting the flag to false explicitly means a later load builds no credential,
                // even if other credential fields are present.
                serializableProxySettings.UseCredential = false;
            }

            return serializableProxySettings;
        }
    }
}
