/*
 * Writes one value per call, overloaded by field interface type. Message and collection writes
 * return an IDisposable scope, and the collection write takes the item count up front. Flush
 * pushes pending output.
 */
using System;

using BrariVan.Synapse.Model.Fields;


namespace BrariVan.Synapse.Serialization
{
    public interface IFieldWriter
    {
        void Flush();
        IDisposable Write(IMessageField field);
        IDisposable Write(ICollectionField field, Int32 count);
        void Write(IBooleanField field, Boolean value);
        void Write(IDoubleField field, double value);
        void Write(IDateTimeField field, DateTime value);
        void Write(IStringField field, String value);
        void Write(IByteField field, Byte value);
        void Write(IEnumField field, Int32 value);
        void Write(IIntegerField field, Int32 value);
        void Write(ILongField field, Int64 value);
        void Write(IBlobField field, byte[] value);
    }
}
