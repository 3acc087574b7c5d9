/*
 * Lists the clickable buttons; StringEnumConverter makes JSON carry each value by its name rather
 * than its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ClickAction
	{
		ResetPasswordButton,
		RegisterSecurityDeviceButton,
		InfoAndSupportButton,
		ProxySettingsButton,
		SecurityAwarenessButton
	}
}
