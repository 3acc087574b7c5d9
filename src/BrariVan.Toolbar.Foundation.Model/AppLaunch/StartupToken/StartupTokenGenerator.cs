using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.Signing;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.StartupToken
{
	/// <summary>
	/// Builds the signed startup token: an XML document naming the app instance and the user,
	/// with the session's SAML assertion and the app's plugins when the app's token details ask
	/// for them, signed with the toolbar's signing certificate and passed on base64-encoded.
	/// </summary>
	internal sealed class StartupTokenGenerator : IStartupTokenGenerator
	{
		private readonly IToolbarContext _toolbarContext;
		private readonly IXmlDsigService _xmlDsigService;

		public StartupTokenGenerator(IToolbarContext toolbarContext, IXmlDsigService xmlDsigService)
		{
			_toolbarContext = toolbarContext;
			_xmlDsigService = xmlDsigService;
		}

		public Task<string> Generate(ILaunchMessage launchMessage)
		{
			return Task.Run(() =>
			{
				var details = launchMessage.Launchable.StartupTokenDetails;
				var session = _toolbarContext.Session;
				var token = new XElement("StartupToken",
					new XAttribute("AppKey", launchMessage.AppKey),
					new XAttribute("AppInstanceId", launchMessage.AppInstanceId ?? string.Empty),
					new XAttribute("UserLogin", session?.UserLogin ?? string.Empty),
					new XAttribute("IssuedAt", DateTime.UtcNow.ToString("o")));

				if (details.NeedSamlAssertion && session != null)
				{
					var assertion = launchMessage.Launchable.CidpSupported ? session.CidpSamlAssertion : session.SamlAssertion;
					token.Add(new XElement("SamlAssertion", assertion.ToPlainString()));
				}

				if (details.NeedPlugins && launchMessage.Launchable is IToolbarApp app && app.PluginAppKeys != null)
				{
					token.Add(new XElement("Plugins", app.PluginAppKeys.Select(key => new XElement("Plugin", new XAttribute("AppKey", key)))));
				}

				var document = new XDocument(token);
				_xmlDsigService.AppendSignature(document);
				return Convert.ToBase64String(Encoding.UTF8.GetBytes(document.ToString(SaveOptions.DisableFormatting)));
			});
		}
	}
}
