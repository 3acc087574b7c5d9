/*
 * Decoding state over a Google.Protobuf CodedInputStream, with limit handling for length-prefixed
 * data and an option to include empty objects.
 */
using Google.Protobuf;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient;

public interface IDecodeContext
{
    bool IncludeEmptyObjects { get; }
    CodedInputStream Stream { get; }
    bool IsLimitReached { get; }
    public int ReadLengthAsLimit();
    public void PopLimit();
    public byte[] GetChunkTillLimit();
}
