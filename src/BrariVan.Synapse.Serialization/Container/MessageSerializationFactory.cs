/*
 * Creates the package's concrete readers, writers and data containers behind their public
 * interfaces; every call returns a new instance.
 */
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Serialization.Implementation.Container;

namespace BrariVan.Synapse.Serialization.Container
{
    public static class MessageSerializationFactory
    {
        public static IMessageReader CreateMessageReader()
        {
            return new MessageReader();
        }

        public static IMessageWriter CreateMessageWriter()
        {
            return new MessageWriter();
        }

        public static IDataContainer CreateDataContainer()
        {
            return new DataContainer();
        }

        /// <summary>
        /// The marker argument only drives type inference:
        /// CreateCollectionDataContainer(DataTypes.StringField) yields an
        /// ICollectionDataContainer&lt;IStringField, String&gt;.
        /// </summary>
        public static ICollectionDataContainer<TU,TV> CreateCollectionDataContainer<TU,TV>(IDataType<TU,TV> marker) where TU : IField
        {
            return new CollectionDataContainer<TU,TV>();
        }
    }
}
