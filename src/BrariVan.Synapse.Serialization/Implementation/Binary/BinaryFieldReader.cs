/*
 * Reads field values back from a stream through a BinaryReader, in the layout BinaryFieldWriter
 * produces. The stream carries no field names or tags, so the field argument appears only in trace
 * logs. Calls must come in exactly the order the values were written, or every later value is
 * misread. Reading past the end throws EndOfStreamException.
 */
using System;
using System.IO;

using System.Diagnostics.CodeAnalysis;

using BrariVan.Synapse.Model.Fields;
using Common.Logging;


namespace BrariVan.Synapse.Serialization.Implementation.Binary
{
    internal class BinaryFieldReader : IFieldReader
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(BinaryFieldReader));

        /// <summary>
        /// Uses BinaryReader's default UTF-8 encoding, which ReadString relies on.
        /// </summary>
        private readonly BinaryReader _reader;

        public BinaryFieldReader(Stream stream)
        {
            _reader = new BinaryReader(stream);
        }

        public IDisposable Read(ICollectionField field, out int count)
        {
            Logger.TraceFormat("Read a collection field '{0}'", field);

            // Consumes the four-byte little-endian count; the items follow and are read by the
            // caller, and the returned Block is built from an empty action.
            count = _reader.ReadInt32();
            var counter = count;
            Logger.TraceFormat("Items count '{0}'", counter);

            return new Block(() => { });
        }

        public IDisposable Read(IMessageField field)
        {
            // A message scope consumes no bytes, since its fields are read directly in sequence.
            return new Block(() => { });
        }

        public Boolean Read(IBooleanField field)
        {
            var value = _reader.ReadBoolean();
            Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);

            return value;
        }

        public Double Read(IDoubleField field)
        {
            var value = _reader.ReadDouble();
            Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);

            return value;
        }

        public DateTime Read(IDateTimeField field)
        {
            // The writer already converted the value to UTC ticks, so it is rebuilt with
            // DateTimeKind.Utc. For example, a local 12:00 written at UTC+2 reads back as 10:00
            // UTC.
            var value = new DateTime(_reader.ReadInt64(), DateTimeKind.Utc);
            Logger.Trace(handler => handler("Read a field '{0}' with value '{1}'", field, value));

            return value;
        }

        public String Read(IStringField field)
        {
            // A leading boolean byte marks presence. False means null and nothing follows; true is
            // followed by a length-prefixed string, so an empty string reads back as empty, not
            // null.
            var marker = _reader.ReadBoolean();
            String value = null;

            if (marker)
            {
                value = _reader.ReadString();
            }

            Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);

            return value;
        }

        public Byte Read(IByteField field)
        {
            var value = _reader.ReadByte();
            Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);

            return value;
        }

        public Int32 Read(IEnumField field)
        {
            var value = _reader.ReadInt32();
            Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);

            return value;
        }

        public Int32 Read(IIntegerField field)
        {
            var value = _reader.ReadInt32();
            Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);

            return value;
        }

        public Int64 Read(ILongField field)
        {
            var value = _reader.ReadInt64();
            Logger.TraceFormat("Read a field '{0}' with value '{1}'", field, value);

            return value;
        }

        public byte[] Read(IBlobField field)
        {
            Logger.TraceFormat("Read a blob field '{0}'", field);

            var count = _reader.ReadInt32();
            Logger.TraceFormat("Items count '{0}'", count);

            // ReadBytes returns fewer than count bytes if the stream ends early, and it throws for
            // a negative count.
            return _reader.ReadBytes(count);
        }

    }
}
