/*
 * Stub IMessageWriter, excluded from coverage, whose two explicit Write overloads ignore every
 * argument: they write nothing to the destination stream or field writer and never call Flush.
 */
using System.IO;

using System.Diagnostics.CodeAnalysis;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Serialization.Container;

namespace BrariVan.Synapse.Serialization.Contracts
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseMessageWriterContract: IMessageWriter
    {
        void IMessageWriter.Write(IApplicationReference reference,
            IMessage message, SerializationInfo info, Stream destination,
            IMetadataDictionary dictionary, IDataReadonlyContainer container) {
        }
        /// <summary>
        /// Nothing is read from container here, so its contents never reach fieldWriter.
        /// </summary>
        void IMessageWriter.Write(IApplicationReference reference,
            IMessage message, IFieldWriter fieldWriter,
            IMetadataDictionary dictionary, IDataReadonlyContainer container) {
        }
    }
}
