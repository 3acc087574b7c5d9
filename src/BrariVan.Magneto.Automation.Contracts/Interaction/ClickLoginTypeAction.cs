/*
 * Login type choices that JSON.NET writes and reads as member names rather than numbers, through
 * StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ClickLoginTypeAction
	{
		Password,
		SecurId,
		NorteNo,
		AzureMFA,
		Digipass,
		Smartcard,
	}
}
