/*
 * Stub IFieldWriter, excluded from coverage, in which Flush and every Write discard their input;
 * the message and collection overloads return null instead of a disposable scope.
 */
using System;

using BrariVan.Synapse.Model.Fields;
using System.Diagnostics.CodeAnalysis;


namespace BrariVan.Synapse.Serialization.Contracts
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseFieldWriterContract: IFieldWriter
    {
        void IFieldWriter.Flush()
        {
        }

        IDisposable IFieldWriter.Write(IMessageField field)
        {
            return null;
        }
        /// <summary>
        /// The count is ignored here, whereas BinaryFieldWriter writes it as an Int32 prefix.
        /// </summary>
        IDisposable IFieldWriter.Write(ICollectionField field, Int32 count) {
            return null;            
        }
        void IFieldWriter.Write(IBooleanField field, Boolean value) {   
        }
        void IFieldWriter.Write(IDoubleField field, Double value) {
        }
        void IFieldWriter.Write(IDateTimeField field, DateTime value) {
        }
        void IFieldWriter.Write(IStringField field, String value) {
        }
        void IFieldWriter.Write(IByteField field, Byte value) {
        }
        void IFieldWriter.Write(IEnumField field, Int32 value) {
        }
        void IFieldWriter.Write(IIntegerField field, int value) {
        }
        void IFieldWriter.Write(ILongField field, long value) {
        }
        /// <summary>
        /// Only the blob Write is public; the others are explicit and can be reached only through
        /// IFieldWriter.
        /// </summary>
        public void Write(IBlobField field, byte[] value) {
        }
    }
}
