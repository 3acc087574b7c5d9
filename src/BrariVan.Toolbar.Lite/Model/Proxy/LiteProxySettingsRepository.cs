/*
 * Turns the proxy values in the Lite command-line arguments into ProxySettings rather than reading
 * stored configuration. Loading runs synchronously and returns an already completed task, and
 * saving discards its input. A finally block logs the type, host, port and credential details held
 * in result on every exit, with the password masked.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;

namespace BrariVan.Toolbar.Lite.Model.Proxy
{
	/// <summary>
	/// Represent an IProxySettingsRepository targeted for Magneto Lite.
	/// </summary>
	/// <seealso cref="BrariVan.Toolbar.Foundation.Model.Proxy.IProxySettingsRepository" />
	internal class LiteProxySettingsRepository : IProxySettingsRepository
	{
		private static readonly ILog Log = LogManager.GetLogger<LiteProxySettingsRepository>();
		private readonly ILiteCommandLineArgumentsProvider _liteCommandLineArguments;

		public LiteProxySettingsRepository(ILiteCommandLineArgumentsProvider liteCommandLineArguments)
		{
			BrariVan.Toolbar.Foundation.Argument.RequireNotNull(liteCommandLineArguments, nameof(liteCommandLineArguments));

			_liteCommandLineArguments = liteCommandLineArguments;
		}

		public Task<ProxySettings> LoadProxySettingsAsync()
		{
			var result = ProxySettings.None;
			try
			{
				Log.Debug("Loading Proxy settings from command line args");
				// If ProxySettings is null, reading ProxyType below throws; the catch logs that
				// error and rethrows it.
				var proxySetting = _liteCommandLineArguments.LiteCommandLineArguments.ProxySettings;

				var type = proxySetting.ProxyType;

				if (string.Equals(type, "system", StringComparison.InvariantCultureIgnoreCase))
					return Task.FromResult(ProxySettings.System);

				if (string.Equals(type, "direct", StringComparison.InvariantCultureIgnoreCase))
					return Task.FromResult(ProxySettings.None);

				if (string.IsNullOrEmpty(proxySetting.ProxyAddress))
					return Task.FromResult(ProxySettings.None);

				// Only absolute URIs pass, so a bare host name such as "proxyhost" fails here.
				if (!Uri.TryCreate(proxySetting.ProxyAddress, UriKind.Absolute, out var uriAddress))
				{
					Log.ErrorFormat("Cannot parse proxy address. Cannot parse value: {0}", proxySetting.ProxyAddress);
					return Task.FromResult(ProxySettings.System);
				}

				var proxyType = ProxySettingsType.Manual;
				NetworkCredential cred = null;

				// Credentials need a non-blank user name, and the domain is added only when it is
				// non-blank.
				if (!string.IsNullOrWhiteSpace(proxySetting.ProxyUserName))
				{
					cred = string.IsNullOrWhiteSpace(proxySetting.Domain) ? new NetworkCredential(proxySetting.ProxyUserName, proxySetting.ProxyPassword) : new NetworkCredential(proxySetting.ProxyUserName, proxySetting.ProxyPassword, proxySetting.Domain);
				}

				result = new ProxySettings(proxyType, new ProxyDetails(uriAddress, cred));
				return Task.FromResult(result);
			}
			catch (Exception ex)
			{
				Log.Error("Error initializing proxy settings", ex);
				// The bare throw keeps the original stack trace, and the finally block still logs
				// before the exception leaves.
				throw;
			}
			finally
			{
				Log.Info("Loading proxy settings finsihed");
				LogProxySettings(result);
			}
		}

		public Task SaveProxySettingsAsync(ProxySettings proxySettings)
		{
			// Nothing is persisted, so each load takes the proxy settings from the command line
			// again.
			return Task.FromResult(true);
		}

		private static void LogProxySettings(ProxySettings result)
		{
			var address = result.Details?.Address;
			Log.InfoFormat("Proxy Type: '{0}'", result.Type);
			Log.InfoFormat("Proxy Host: '{0}'", address?.Host ?? string.Empty);
			// Uri.Port reports the scheme's default, such as 80 for http, when the address gives
			// no port.
			Log.InfoFormat("Proxy Port: '{0}'", address?.Port.ToString() ?? string.Empty);

			var credentials = result.Details?.Credential;
			Log.InfoFormat("Proxy Use Credentials: '{0}'", credentials != null);

			if (credentials != null)
			{
				Log.InfoFormat("Proxy UserName: '{0}'", credentials.UserName);
				// The real password never reaches the log: null prints as <null>, and anything
				// else as asterisks.
				Log.InfoFormat("Proxy Password: '{0}'", credentials.Password == null ? "<null>" : "******");
				Log.InfoFormat("Proxy Domain: '{0}'", credentials.Domain);
				return;
			}

			Log.Info("Proxy Credentials are not defined");
		}
	}
}
