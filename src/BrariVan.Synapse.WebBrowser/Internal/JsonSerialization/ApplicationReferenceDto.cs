/*
 * JSON shape of an application reference that adds nothing to its base reference type.
 */
namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
	sealed class ApplicationReferenceDto : StrongReferenceDto
	{
	}
}
