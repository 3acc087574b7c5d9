/*
 * Writes message fields in the layout BinaryFieldReader expects. Primitives go straight to a
 * BinaryWriter, strings get a presence flag, and byte arrays and collections get an Int32 count
 * first. Field order is set only by the order of calls, so reader and writer must match call for
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace BrariVan.Synapse.Serialization.Binary
{
	internal sealed class BinaryFieldWriter
	{
		private readonly BinaryWriter _writer;
		public BinaryFieldWriter(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream", "[NullGuard] stream is null.");
			}
			this._writer = new BinaryWriter(stream);
		}
		public void Flush()
		{
			this._writer.Flush();
		}
		public void WriteCollection<T>(IEnumerable<T> collection, Action<T> writeItem)
		{
			if (collection == null)
			{
				throw new ArgumentNullException("collection", "[NullGuard] collection is null.");
			}
			if (writeItem == null)
			{
				throw new ArgumentNullException("writeItem", "[NullGuard] writeItem is null.");
			}
			// Count() enumerates the collection once for the prefix and foreach enumerates it
			// again, so the sequence must yield the same items both times.
			this._writer.Write(collection.Count<T>());
			foreach (T obj in collection)
			{
				writeItem(obj);
			}
		}
		public void Write(byte[] bytes)
		{
			if (bytes == null)
			{
				throw new ArgumentNullException("bytes", "[NullGuard] bytes is null.");
			}
			// The length prefix tells ReadBlob how many bytes follow.
			this._writer.Write(bytes.Length);
			this._writer.Write(bytes);
		}
		public void Write(bool value)
		{
			this._writer.Write(value);
		}
		public void Write(double value)
		{
			this._writer.Write(value);
		}
		public void Write(DateTime value)
		{
			// ToUniversalTime treats Local and Unspecified values as local time, so both become
			// UTC ticks.
			this._writer.Write(value.ToUniversalTime().Ticks);
		}
		public void Write(string value)
		{
			// The flag lets null round-trip. BinaryWriter writes a non-null string as
			// length-prefixed UTF-8.
			this._writer.Write(value != null);
			if (value != null)
			{
				this._writer.Write(value);
			}
		}
		public void Write(byte value)
		{
			this._writer.Write(value);
		}
		public void Write(Enum value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value", "[NullGuard] value is null.");
			}
			// A value outside the int range, such as from a long-backed enum, makes ChangeType
			// throw OverflowException.
			this._writer.Write((int)Convert.ChangeType(value, typeof(int)));
		}
		public void Write(int value)
		{
			this._writer.Write(value);
		}
		public void Write(long value)
		{
			this._writer.Write(value);
		}
	}
}
