/*
 * Mutable bag of launch settings for the Lite mode with no logic of its own. Its nullable members
 * let unset values be told apart from defaults.
 */
using System;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Model.Lite;

namespace BrariVan.Toolbar.Lite.Model.Configuration
{
	internal class LiteCommandLineArguments : ILiteCommandLineArguments
	{
		public IdentityProviderType? IdentityProvider { get; set; }
		public SamlCollection SamlCollection { get; set; }
		public LoginType? ParentLoginType { get; set; }
		public LoginType LoginType { get; set; }
		public string[] AppKeys { get; set; }
		public string AppName { get; set; }
		/// <summary>
		/// A space-separated key=value string that LiteDotNetAppLaunchMessageFactory parses and
		/// merges into .NET launch message parameters.
		/// </summary>
		public string PackageArguments { get; set; }
		public string LogPath { get; set; }
		public string NgLiteLocation { get; set; }
		public string NgLiteConnectedLocation { get; set; }
		/// <summary>
		/// LiteProxySettingsRepository reads this without a null check, so it must be set before
		/// proxy settings are loaded.
		/// </summary>
		public ICommandLineProxySettings ProxySettings { get; set; }
		public IUserCredentials UserCredentials { get; set; }
		public string PackageLocation { get; set; }
		public string AppLocationName { get; set; }
		public string AppLocationUrl { get; set; }
		public bool UseTransparentAuthentication { get; set; }
		public string SynapseEndpoint { get; set; }
		public TimeSpan? OverrideSamlDuration { get; set; }
		public TimeSpan? OverrideSamlExpirationShift { get; set; }
		public DateTimeOffset? LastLoginDateTime { get; set; }
		public int? UserNumber { get; set; }
		public string PipeInHandle { get; set; }
		public string PipeOutHandle { get; set; }
		public bool IsWebSsoAvailable { get; set; }
		public bool IsCidpAvailable { get; set; }
	}
}
