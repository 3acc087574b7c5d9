/*
 * Writes values to a stream in the layout BinaryFieldReader reads back. Lengths and counts are
 * written as Int32 prefixes, and strings carry a presence flag so null can be stored. Call Flush
 * after the last write to push data through to the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Serialization.Binary
{
    public sealed class BinaryFieldWriter
    {
        private readonly BinaryWriter _writer;

        public BinaryFieldWriter(Stream stream)
        {
            _writer = new BinaryWriter(stream);
        }

        public void Flush()
        {
            _writer.Flush();
        }

        public void WriteCollection<T>(
            IEnumerable<T> collection,
            Action<T> writeItem)
        {
            // The count comes first so ReadCollection knows how many items to read. Count() and
            // the foreach each enumerate the collection.
            _writer.Write(collection.Count());

            foreach (var item in collection)
            {
                writeItem(item);
            }
        }

        public void Write(byte[] bytes)
        {
            // The length prefix and then the raw bytes, which ReadBlob reads back.
            _writer.Write(bytes.Length);
            _writer.Write(bytes);
        }

        public void Write(bool value)
        {
            _writer.Write(value);
        }

        public void Write(double value)
        {
            _writer.Write(value);
        }

        public void Write(DateTime value)
        {
            // Stored as UTC ticks, which ReadDateTime restores with Utc kind.
            _writer.Write(value.ToUniversalTime().Ticks);
        }

        public void Write([CanBeNull] string value)
        {
            _writer.Write(value != null);

            if (value != null)
            {
                _writer.Write(value);
            }
        }

        public void Write(byte value)
        {
            _writer.Write(value);
        }

        public void Write(Enum value)
        {
            // Written as an int, so the reader gets it back through ReadEnum as an Int32.
            _writer.Write((int)Convert.ChangeType(value, typeof(int)));
        }

        public void Write(int value)
        {
            _writer.Write(value);
        }

        public void Write(long value)
        {
            _writer.Write(value);
        }
    }
}
