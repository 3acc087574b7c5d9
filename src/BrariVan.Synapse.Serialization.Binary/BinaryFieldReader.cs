/*
 * Reads values from a stream in the layout BinaryFieldWriter produces: fixed-size primitives,
 * Int32-prefixed blobs and collections, flag-prefixed nullable strings, and DateTime as UTC ticks.
 * Fields must be read in the order they were written, because the stream does not mark where one
 * field ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Serialization.Binary
{
    public class BinaryFieldReader
    {
        private readonly BinaryReader _reader;

        public BinaryFieldReader(Stream stream)
        {
            _reader = new BinaryReader(stream);
        }

        public byte[] ReadBlob()
        {
            int length = _reader.ReadInt32();
            if (length < 0)
            {
                throw new InvalidDataException("Negative blob length in stream.");
            }

            using (var buffer = new MemoryStream())
            {
                int remaining = length;
                // Reads in chunks of at most 81920 bytes. If the stream ends early, ReadBytes
                // returns an empty chunk and the loop stops. For example, a length of 100 with 60
                // bytes left returns 60 bytes.
                while (remaining > 0)
                {
                    var chunk = _reader.ReadBytes(Math.Min(remaining, 81920));
                    if (chunk.Length == 0)
                    {
                        break;
                    }

                    buffer.Write(chunk, 0, chunk.Length);
                    remaining -= chunk.Length;
                }

                return buffer.ToArray();
            }
        }

        public IEnumerable<T> ReadCollection<T>(Func<T> readItem)
        {
            int count = _reader.ReadInt32();
            if (count < 0)
            {
                throw new InvalidDataException("Negative collection count in stream.");
            }

            // Capacity is capped at 1024 so a large count from the stream does not preallocate a
            // huge list.
            var result = new List<T>(Math.Min(count, 1024));

            for (int i = 0; i < count; i++)
            {
                // readItem must read exactly one item's fields from this same reader.
                result.Add(readItem());
            }

            return result.ToArray();
        }

        public bool ReadBoolean()
        {
            return _reader.ReadBoolean();
        }

        public double ReadDouble()
        {
            return _reader.ReadDouble();
        }

        public DateTime ReadDateTime()
        {
            // Ticks are taken as UTC, to match the writer's ToUniversalTime conversion.
            return new DateTime(_reader.ReadInt64(), DateTimeKind.Utc);
        }

        [CanBeNull]
        public string ReadString()
        {
            // A false flag means null was written and no string bytes follow.
            var hasValue = _reader.ReadBoolean();

            string result = null;

            if (hasValue)
            {
                result = _reader.ReadString();
            }

            return result;
        }

        public byte ReadByte()
        {
            return _reader.ReadByte();
        }

        public int ReadEnum()
        {
            // Enums are stored as Int32, and the caller casts the result back.
            return _reader.ReadInt32();
        }

        public int ReadInteger()
        {
            return _reader.ReadInt32();
        }

        public long ReadLong()
        {
            return _reader.ReadInt64();
        }
    }
}
