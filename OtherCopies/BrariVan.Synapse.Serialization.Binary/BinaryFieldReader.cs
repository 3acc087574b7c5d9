/*
 * Reads the layout that BinaryFieldWriter produces. Primitives come straight from a BinaryReader,
 * strings sit behind a presence flag, and blobs and collections sit behind an Int32 length prefix.
 * Nothing in the stream marks field types, so callers must read fields in the order the writer
 * wrote them, using the matching methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace BrariVan.Synapse.Serialization.Binary
{
	internal class BinaryFieldReader
	{
		private readonly BinaryReader _reader;
		public BinaryFieldReader(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream", "[NullGuard] stream is null.");
			}
			this._reader = new BinaryReader(stream);
		}
		public byte[] ReadBlob()
		{
			int count = this.ReadLength();
			Stream baseStream = this._reader.BaseStream;
			if (baseStream.CanSeek)
			{
				// On a seekable stream the length is capped at the bytes left. For example, a
				// prefix of 1000 with 10 bytes remaining reads only 10. Max(0, …) keeps the cap at
				// zero when the position is past the end.
				count = (int)Math.Min((long)count, Math.Max(0L, baseStream.Length - baseStream.Position));
			}
			return this._reader.ReadBytes(count) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Byte[] BrariVan.Synapse.Serialization.Binary.BinaryFieldReader::ReadBlob()' is null.");
		}
		public IEnumerable<T> ReadCollection<T>(Func<T> readItem)
		{
			if (readItem == null)
			{
				throw new ArgumentNullException("readItem", "[NullGuard] readItem is null.");
			}
			int count = this.ReadLength();
			List<T> list = new List<T>();
			for (int i = 0; i < count; i++)
			{
				// readItem must consume exactly one item as it was written, or every later field
				// is misaligned.
				list.Add(readItem());
			}
			T[] array = list.ToArray();
			return array ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IEnumerable`1<T> BrariVan.Synapse.Serialization.Binary.BinaryFieldReader::ReadCollection(System.Func`1<T>)' is null.");
		}
		private int ReadLength()
		{
			int length = this._reader.ReadInt32();
			// Rejecting a negative prefix stops corrupt input before it reaches ReadBytes or the
			// collection loop.
			if (length < 0)
			{
				throw new InvalidDataException("Negative length in binary message.");
			}
			return length;
		}
		public bool ReadBoolean()
		{
			return this._reader.ReadBoolean();
		}
		public double ReadDouble()
		{
			return this._reader.ReadDouble();
		}
		public DateTime ReadDateTime()
		{
			// The ticks are taken as UTC, matching the writer's ToUniversalTime. The original Kind
			// is not restored.
			return new DateTime(this._reader.ReadInt64(), DateTimeKind.Utc);
		}
		public string ReadString()
		{
			bool isPresent = this._reader.ReadBoolean();
			string result = null;
			// A false flag means null was written, and no string bytes follow.
			if (isPresent)
			{
				result = this._reader.ReadString();
			}
			return result;
		}
		public byte ReadByte()
		{
			return this._reader.ReadByte();
		}
		public int ReadEnum()
		{
			return this._reader.ReadInt32();
		}
		public int ReadInteger()
		{
			return this._reader.ReadInt32();
		}
		public long ReadLong()
		{
			return this._reader.ReadInt64();
		}
	}
}
