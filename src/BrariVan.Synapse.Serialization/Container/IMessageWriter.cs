/*
 * Writes the values held in an IDataReadonlyContainer for a message. One overload writes to a
 * Stream using SerializationInfo, and the other writes through a field writer the caller supplies,
 * such as BinaryFieldWriter. Neither overload returns a value, so all output lands in the
 * destination.
 */
using System.IO;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Fields;
namespace BrariVan.Synapse.Serialization.Container
{
    public interface IMessageWriter
    {
        void Write(IApplicationReference reference,
            IMessage message,
            SerializationInfo info,
            Stream destination,
            IMetadataDictionary dictionary,
            IDataReadonlyContainer container);
        void Write(IApplicationReference reference,
            IMessage message,
            IFieldWriter fieldWriter,
            IMetadataDictionary dictionary,
            IDataReadonlyContainer container);
    }
}
