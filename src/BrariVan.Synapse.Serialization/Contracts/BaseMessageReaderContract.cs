/*
 * Stub IMessageReader, excluded from coverage. Both explicit Read overloads return null without
 * touching the stream, the field reader or the dictionary, so a caller that uses the result as a
 * container must check it for null first.
 */
using System.IO;

using System.Diagnostics.CodeAnalysis;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Serialization.Container;



namespace BrariVan.Synapse.Serialization.Contracts
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseMessageReaderContract : IMessageReader
    {
        IDataReadonlyContainer IMessageReader.Read(
                    IApplicationReference reference, IMessage message,
                    SerializationInfo info, Stream source,
                    IMetadataDictionary dictionary)
        {
            return null;
        }

        /// <summary>
        /// This overload never calls reader, so nothing is consumed from the underlying input.
        /// </summary>
        IDataReadonlyContainer IMessageReader.Read(
            IApplicationReference reference,
            IMessage message, IFieldReader reader, IMetadataDictionary dictionary)
        {
            return null;
        }
    }
}
