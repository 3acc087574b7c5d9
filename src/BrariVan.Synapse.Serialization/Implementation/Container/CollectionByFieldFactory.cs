/*
 * Builds an empty, typed collection container for a given entry field by visiting that field. Each
 * Visit overload ignores the field's contents and passes a data-type marker to the outer class's
 * generic Create. The marker's type fixes the field interface and the stored value type. The
 * result is left in CollectionDataContainer for the caller to pick up after Accept returns.
 */
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.Visitors;
using BrariVan.Synapse.Serialization.Container;
using DataTypes = BrariVan.Synapse.Serialization.Container.DataTypes;

namespace BrariVan.Synapse.Serialization.Implementation.Container
{
    internal static partial class CollectionContainerFactory
    {
        /// <summary>
        /// Used once per collection: CollectionContainerFactory.Create(IField) makes one instance,
        /// calls field.Accept on it, then reads the property.
        /// </summary>
        private class CollectionByFieldFactory : IFieldVisitor
        {
            /// <summary>
            /// Null until a Visit runs; each Visit overwrites it, so the property reflects only the
            /// most recent field visited.
            /// </summary>
            public ICollectionDataContainer CollectionDataContainer { get; private set; }

            public void Visit(IBooleanField field)
            {
                CollectionDataContainer =
                    Create<IBooleanField, bool>(DataTypes.BooleanField);
            }

            public void Visit(IDoubleField field)
            {
                CollectionDataContainer =
                    Create<IDoubleField, double>(DataTypes.DoubleField);
            }

            public void Visit(IDateTimeField field)
            {
                CollectionDataContainer =
                    Create<IDateTimeField, System.DateTime>(DataTypes.DateTimeField);
            }

            public void Visit(IIntegerField field)
            {
                CollectionDataContainer =
                    Create<IIntegerField, int>(DataTypes.IntegerField);
            }

            public void Visit(ILongField field)
            {
                CollectionDataContainer =
                    Create<ILongField, long>(DataTypes.LongField);
            }

            public void Visit(IByteField field)
            {
                CollectionDataContainer =
                    Create<IByteField, byte>(DataTypes.ByteField);
            }

            public void Visit(IBlobField field)
            {
                CollectionDataContainer = Create<IBlobField, byte[]>(DataTypes.BlobField);
            }

            public void Visit(IStringField field)
            {
                CollectionDataContainer =
                    Create<IStringField, string>(DataTypes.StringField);
            }

            /// <summary>
            /// Enum entries are held as int values, so an enum collection accepts the same value
            /// type as an integer collection.
            /// </summary>
            public void Visit(IEnumField field)
            {
                CollectionDataContainer =
                    Create<IEnumField, int>(DataTypes.EnumField);
            }

            /// <summary>
            /// Message entries hold whole nested containers, one per item.
            /// </summary>
            public void Visit(IMessageField field)
            {
                CollectionDataContainer =
                    Create<IMessageField, IDataContainer>(DataTypes.MessageField);
            }

            /// <summary>
            /// Collections of collections get ICollectionDataContainer as their value type, which
            /// allows nesting to any depth.
            /// </summary>
            public void Visit(ICollectionField field)
            {
                CollectionDataContainer =
                    Create<ICollectionField, ICollectionDataContainer>(DataTypes.CollectionField);
            }
        }
    }
}
