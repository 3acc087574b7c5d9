/*
 * Message reference DTO; all fields and the name splitting come from StrongReferenceDto.
 */
namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal sealed class MessageReferenceDto : StrongReferenceDto
    {
    }
}
