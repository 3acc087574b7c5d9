/*
 * Wraps a protobuf CodedInputStream over a byte array and tracks nested length-delimited regions
 * as a stack of absolute end positions. A decoder calls ReadLengthAsLimit on entering a region,
 * polls IsLimitReached while reading its fields, and must call PopLimit when done.
 * GetChunkTillLimit reads whatever remains of the innermost region as raw bytes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Google.Protobuf;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient
{
    internal class DecodeContext : IDisposable, IDecodeContext
    {
        private readonly byte[] _data;
        private readonly Stack<long> _limitsStack = new Stack<long>();
        private readonly MethodInfo _readRawBytesMethod = typeof(CodedInputStream).GetMethod("ReadRawBytes", BindingFlags.Instance | BindingFlags.NonPublic);

        public bool IncludeEmptyObjects { get; }

        public DecodeContext(byte[] data, bool includeEmptyObjects = true)
        {
            IncludeEmptyObjects = includeEmptyObjects;
            _data = data;
            Stream = new CodedInputStream(data);
        }

        public CodedInputStream Stream { get; }

        public int ReadLengthAsLimit()
        {
            var length = Stream.ReadLength();
            // The limit is absolute: at position 10, a length of 5 pushes 15.
            var limit = Stream.Position + length;
            _limitsStack.Push(limit);
            return length;
        }

        public bool IsLimitReached 
        {
            get
            {
                // With no open region, the end of the whole buffer acts as the limit.
                if (_limitsStack.Count == 0)
                    return Stream.IsAtEnd;
                // Being past the innermost end means a nested read overran its enclosing region.
                if (Stream.Position > _limitsStack.Peek())
                    throw new Exception("Limit is exceeded during message decoding");
                return Stream.Position == _limitsStack.Peek();
            }
        }

        public void PopLimit()
        {
            if (_limitsStack.Count > 0)
            {
                _limitsStack.Pop();
                return;
            }
            throw new Exception("Attempt to pop decode context limit when there is no any");
        }

        public byte[] GetChunkTillLimit()
        {
            // Falls back to the buffer length when no region is open. With limit 15 and position
            // 12, it requests 3 bytes.
            var length = (int)((_limitsStack.Count > 0 ? _limitsStack.Peek() : _data.Length) - Stream.Position);
            // ReadRawBytes is non-public on CodedInputStream, so it is invoked through the
            // MethodInfo cached in the field.
            return (byte[])_readRawBytesMethod.Invoke(Stream, new object[] { length });
        }

        public void Dispose()
        {
            Stream?.Dispose();
        }
    }
}
