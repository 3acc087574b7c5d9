/*
 * Reads the fields of a message into a read-only container, given an application reference, the
 * message and a metadata dictionary. One overload takes a raw Stream plus SerializationInfo. The
 * other reads from a field reader the caller supplies, such as BinaryFieldReader, and leaves
 * stream handling to that reader.
 */
using System.IO;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Fields;
namespace BrariVan.Synapse.Serialization.Container
{
    public interface IMessageReader
    {
        IDataReadonlyContainer Read(IApplicationReference reference,
                                    IMessage message,
                                    SerializationInfo info,
                                    Stream source,
                                    IMetadataDictionary dictionary);

        IDataReadonlyContainer Read(IApplicationReference reference,
                                    IMessage message,
                                    IFieldReader reader,
                                    IMetadataDictionary dictionary);
    }
}
