/*
 * Writes field values to a stream through a BinaryWriter, one value per call with no field names
 * or tags, so BinaryFieldReader must read them back in the same order. Fixed-width values use
 * BinaryWriter's little-endian layout, while strings, collections and blobs carry prefixes. Flush
 * forwards to BinaryWriter.Flush, which flushes the underlying stream.
 */
using System;
using System.IO;

using System.Diagnostics.CodeAnalysis;

using BrariVan.Synapse.Model.Fields;
using Common.Logging;


namespace BrariVan.Synapse.Serialization.Implementation.Binary
{
    internal sealed class BinaryFieldWriter: IFieldWriter
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(BinaryFieldWriter));

        private readonly BinaryWriter _writer;

        public BinaryFieldWriter(Stream stream)
        {
            _writer = new BinaryWriter(stream);
        }

        public void Flush()
        {
            Logger.TraceFormat("Writer flush");

            _writer.Flush();
        }

        public IDisposable Write(IMessageField field)
        {
            // A message scope writes no bytes, so nested message fields sit inline with no length
            // or marker.
            return new Block(() => { });
        }

        public IDisposable Write(ICollectionField field, Int32 count)
        {
            Logger.TraceFormat("Writer a collection field '{0}' with count '{1}'", field, count);
            // Only the four-byte count is written here; the caller writes each item after it, and
            // the returned Block wraps an empty action.
            _writer.Write(count);
            return new Block(() => { });
        }

        public void Write(IBooleanField field, Boolean value)
        {
            Logger.TraceFormat("Writer a field '{0}' with value '{1}'", field, value);
            _writer.Write(value);
        }

        public void Write(IDoubleField field, Double value)
        {
            Logger.TraceFormat("Writer a field '{0}' with value '{1}'", field, value);
            _writer.Write(value);
        }

        public void Write(IDateTimeField field, DateTime value)
        {
            Logger.Trace(handler => handler("Writer a field '{0}' with value '{1}'", field, value));
            // ToUniversalTime treats Unspecified values as local and leaves Utc values unchanged;
            // the reader rebuilds the resulting ticks as UTC.
            _writer.Write(value.ToUniversalTime().Ticks);
        }

        public void Write(IStringField field, String value)
        {
            Logger.TraceFormat("Writer a field '{0}' with value '{1}'", field, value);
            // A presence byte comes first. Null becomes the single byte 0, while "ab" becomes 1,
            // then BinaryWriter's length prefix 2, then the two UTF-8 bytes.
            _writer.Write(value != null);

            if (value != null)
            {
                _writer.Write(value);
            }
        }

        public void Write(IByteField field, Byte value)
        {
            Logger.TraceFormat("Writer a field '{0}' with value '{1}'", field, value);
            _writer.Write(value);
        }

        public void Write(IEnumField field, Int32 value)
        {
            Logger.TraceFormat("Writer a field '{0}' with value '{1}'", field, value);
            _writer.Write(value);
        }

        public void Write(IIntegerField field, Int32 value)
        {
            Logger.TraceFormat("Writer a field '{0}' with value '{1}'", field, value);
            _writer.Write(value);
        }

        public void Write(ILongField field, Int64 value)
        {
            Logger.Trace(handler => handler("Writer a field '{0}' with value '{1}'", field, value));
            _writer.Write(value);
        }

        public void Write(IBlobField field, byte[] value)
        {
            Logger.Trace(handler => handler("Writer a field '{0}' with '{1}' bytes", field, value.Length));
            // Writes a four-byte length and then the raw bytes. An empty array writes only a zero
            // length, and a null array throws at value.Length.
            _writer.Write(value.Length);
            _writer.Write(value);
        }
    }
}
