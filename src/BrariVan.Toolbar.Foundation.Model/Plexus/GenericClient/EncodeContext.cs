/*
 * Builds protobuf bytes in a MemoryStream through a CodedOutputStream. A message-typed value is
 * first encoded into a separate child context so its size is known. That size is then written as a
 * length prefix, followed by the child's bytes. ToArray must be used to read the result because
 * the coded stream buffers its output.
 */
using System;
using System.IO;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo;
using Google.Protobuf;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient
{
    internal class EncodeContext : IEncodeContext, IDisposable
    {
        private readonly MemoryStream _memoryStream;

        public EncodeContext()
        {
            _memoryStream = new MemoryStream();
            Stream = new CodedOutputStream(_memoryStream);
        }

        public CodedOutputStream Stream { get; }

        /// <summary>
        /// Position of the coded stream, so bytes still buffered and not yet flushed are counted.
        /// </summary>
        public int Size => (int)Stream.Position;

        public void Dispose()
        {
            Stream?.Dispose();
            _memoryStream?.Dispose();
        }

        public byte[] ToArray()
        {
            Stream.Flush();
            return _memoryStream.ToArray();
        }

        /// <summary>
        /// Both streams are flushed first; without this, buffered bytes would be missing or out of
        /// order in the parent.
        /// </summary>
        private void Write(EncodeContext internalContext)
        {
            Stream.Flush();
            internalContext.Stream.Flush();
            internalContext._memoryStream.WriteTo(_memoryStream);
        }

        public void Write(IProtoTypeInfo type, JToken token)
        {
            if (type.IsMessageType)
            {
                WriteWithLength(context => type.Encode(token, context));
            }
            else
            {
                type.Encode(token, this);
            }
        }

        public void WriteWithLength(Action<IEncodeContext> writeAction)
        {
            using (var internalContext = new EncodeContext())
            {
                writeAction(internalContext);
                // If the child wrote 7 bytes, this writes a length varint of 7 and then copies
                // those 7 bytes.
                Stream.WriteLength(internalContext.Size);
                Write(internalContext);
            }
        }
    }
}
