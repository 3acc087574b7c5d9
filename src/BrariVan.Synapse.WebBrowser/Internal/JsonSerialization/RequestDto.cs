/*
 * Base for request DTOs; each subclass overrides RequestId so that it can attach its own JSON
 * property name.
 */
namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	abstract class RequestDto
	{
		public abstract string RequestId { get; set; }
	}
}
