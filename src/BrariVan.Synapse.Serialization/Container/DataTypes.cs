/*
 * Provides one shared marker object per field kind, each pairing a field interface with the CLR
 * value type stored for it. The markers carry no behaviour of their own. They are passed to
 * IDataReadonlyContainer.Get, IDataWriteContainer.Add or
 * MessageSerializationFactory.CreateCollectionDataContainer so the compiler can infer TU and TV,
 * and a value of the wrong type for a field then fails to compile.
 */
using System;

using BrariVan.Synapse.Model.Fields;


namespace BrariVan.Synapse.Serialization.Container
{
    public static class DataTypes
    {

        /// <summary>
        /// Each field holds a single instance created when the type initializes, and every caller
        /// shares it. For example, Get(DataTypes.IntegerField, f) with f an IIntegerField infers TV
        /// as Int32 and returns an Int32.
        /// </summary>
        public static readonly IDataType<IBooleanField, Boolean> BooleanField = new BooleanDataType();
        public static readonly IDataType<IStringField,  String> StringField = new StringDataType();
        public static readonly IDataType<IIntegerField, Int32> IntegerField = new IntegerDataType();
        public static readonly IDataType<ILongField, Int64> LongField = new LongDataType();
        /// <summary>
        /// Enum values are held as Int32, the same value type as IntegerField; only the field
        /// interface differs.
        /// </summary>
        public static readonly IDataType<IEnumField, int> EnumField = new EnumDataType();
        public static readonly IDataType<IByteField, Byte> ByteField = new ByteDataType();
        public static readonly IDataType<IBlobField, byte[]> BlobField = new BlobDataType();
        public static readonly IDataType<IDoubleField,  Double> DoubleField = new DoubleDataType();
        public static readonly IDataType<IDateTimeField,  DateTime> DateTimeField = new DateTimeDataType();
        public static readonly IDataType<ICollectionField, ICollectionDataContainer> CollectionField = new CollectionDataType();
        public static readonly IDataType<IMessageField, IDataContainer> MessageField = new MessageDataType();

        /// <summary>
        /// The nested marker classes are private and add no members, so code outside DataTypes can
        /// reach them only through the static fields above.
        /// </summary>
        private sealed class BooleanDataType : IDataType<IBooleanField, Boolean>
        {
        }

        private sealed class StringDataType : IDataType<IStringField, String>
        {
        }

        private sealed class IntegerDataType : IDataType<IIntegerField, Int32>
        {
        }

        private sealed class LongDataType : IDataType<ILongField, Int64>
        {
        }

        private sealed class EnumDataType : IDataType<IEnumField, Int32>
        {
        }

        private sealed class ByteDataType : IDataType<IByteField, Byte>
        {
        }

        private sealed class DoubleDataType : IDataType<IDoubleField, Double>
        {
        }

        private sealed class DateTimeDataType : IDataType<IDateTimeField, DateTime>
        {
        }

        private sealed class CollectionDataType : IDataType<ICollectionField, ICollectionDataContainer> {
        }

        private sealed class MessageDataType : IDataType<IMessageField, IDataContainer>
        {
        }

        private sealed class BlobDataType : IDataType<IBlobField, byte[]>
        {
        }
    }
}
