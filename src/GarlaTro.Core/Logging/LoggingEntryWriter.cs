/*
 * Serializes batches of logging entries as JSON, one object per line, and appends them to a stream
 * that is opened from the supplied factory on first use. Each Write call builds the whole batch in
 * memory first, then writes and flushes it under a lock, so concurrent batches do not interleave.
 * The serializer is created once with double-checked locking and shared. Dispose closes the stream
 * if one was opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using BrariVan.Common;
using GarlaTro.Core.Logging.Entries;

namespace GarlaTro.Core.Logging
{
    public sealed class LoggingEntryWriter : ILoggingEntryWriter
    {

        public LoggingEntryWriter(Func<Stream> streamFactory)
        {
            Guard.ArgumentIsNotNull(streamFactory, nameof(streamFactory));

            _streamFactory = streamFactory;
            // Entries are separated by the platform's newline, encoded as UTF-8 like the JSON
            // itself.
            _newLineBytes = Encoding.UTF8.GetBytes(Environment.NewLine);
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_stream != null)
                {
                    _stream.Close();
                }
            }
        }

        public void Write(IEnumerable<BaseLoggingEntry> entries)
        {
            var serializer = GetSerializer();

            // The number is only the initial capacity; the memory stream grows as needed.
            using (var writtenBytes = new MemoryStream(7000 * 12))
            {
                foreach (var entry in entries)
                {
                    // A new JSON writer is made per entry, and passing false means disposing it
                    // leaves the shared memory stream open for the next entry.
                    using (var writer = JsonReaderWriterFactory.CreateJsonWriter(writtenBytes, Encoding.UTF8, false))
                    {
                        serializer.WriteObject(writer, entry);
                    }

                    writtenBytes.Write(_newLineBytes, 0, _newLineBytes.Length);
                }

                // GetBuffer returns the underlying array, which can be longer than the data, so
                // only Length bytes are passed on.
                Write(writtenBytes.GetBuffer(), (int)writtenBytes.Length);
            }
        }

        private XmlObjectSerializer GetSerializer()
        {
            if (_serializer == null)
            {
                lock (_sync)
                {
                    if (_serializer == null)
                    {
                        _serializer = new DataContractJsonSerializer(typeof(BaseLoggingEntry));
                    }
                }
            }

            return _serializer;
        }

        private void Write(byte[] buffer, int count)
        {
            lock (_sync)
            {
                if (_stream == null)
                {
                    // The stream is created on the first write, so if Dispose runs before any
                    // write there is no stream to close.
                    _stream = _streamFactory();
                }

                _stream.Write(buffer, 0, count);
                // Flushing after each batch puts every batch in the underlying store as soon as it
                // is written.
                _stream.Flush();
            }
        }

        private readonly object _sync = new object();
        private readonly Func<Stream> _streamFactory;
        private readonly byte[] _newLineBytes;

        private XmlObjectSerializer _serializer;
        private Stream _stream;
    }

}
