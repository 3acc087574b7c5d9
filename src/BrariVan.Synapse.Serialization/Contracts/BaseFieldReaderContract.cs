/*
 * Stub IFieldReader, excluded from coverage, that consumes no input and returns defaults: null for
 * strings, blobs and the IDisposable scopes, zero or false for numbers and booleans, and
 * DateTime.MinValue for dates.
 */
using System;

using BrariVan.Synapse.Model.Fields;
using System.Diagnostics.CodeAnalysis;


namespace BrariVan.Synapse.Serialization.Contracts
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseFieldReaderContract : IFieldReader
    {
        /// <summary>
        /// Reports a count of -1 rather than 0, along with a null scope. A caller that loops count
        /// times runs no iterations, and one that disposes the scope must check it for null.
        /// </summary>
        IDisposable IFieldReader.Read(ICollectionField field, out int count)
        {
            count = -1;
            return null;
        }
        IDisposable IFieldReader.Read(IMessageField field)
        {
            return null;
        }
        Boolean IFieldReader.Read(IBooleanField field)
        {
            return default(Boolean);
        }
        Double IFieldReader.Read(IDoubleField field)
        {
            return default(Double);
        }
        DateTime IFieldReader.Read(IDateTimeField field)
        {
            return default(DateTime);
        }
        String IFieldReader.Read(IStringField field)
        {
            return null;
        }
        Byte IFieldReader.Read(IByteField field)
        {
            return default(Byte);
        }
        /// <summary>
        /// Unlike the explicit members above, the enum, integer, long and blob reads are public, so
        /// they can also be called on the class type directly.
        /// </summary>
        public Int32 Read(IEnumField field)
        {
            return default(Int32);
        }
        public Int32 Read(IIntegerField field)
        {
            return default(Int32);
        }
        public Int64 Read(ILongField field)
        {
            return default(Int64);
        }
        public byte[] Read(IBlobField field)
        {
            return null;
        }
    }
}
