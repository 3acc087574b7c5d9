/*
 * Reads one value per call, with the overload chosen by the field interface type. Collection and
 * message reads return an IDisposable scope, and the collection read also reports its item count.
 */
using System;

using BrariVan.Synapse.Model.Fields;


namespace BrariVan.Synapse.Serialization
{
    public interface IFieldReader
    {
        IDisposable Read(ICollectionField field, out int count);
        IDisposable Read(IMessageField field);
        Boolean Read(IBooleanField field);
        Double Read(IDoubleField field);
        DateTime Read(IDateTimeField field);
        String Read(IStringField field);
        Byte Read(IByteField field);
        Int32 Read(IEnumField field);
        Int32 Read(IIntegerField field);
        Int64 Read(ILongField field);
        byte[] Read(IBlobField field);
    }
}
