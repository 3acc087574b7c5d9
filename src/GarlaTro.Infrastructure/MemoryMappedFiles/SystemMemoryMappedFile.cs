/*
 * Wraps a System.IO.MemoryMappedFiles map behind IMemoryMappedFile, exposing its raw handle, a
 * view stream, and typed reads and writes of one struct at offset zero. The factory sets the flag
 * that tells callers whether this process created the map. Each Read, Write and OpenStream call
 * opens its own view, and Dispose closes the map.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using GarlaTro.Infrastructure.Contracts.MemoryMappedFiles;
using BrariVan.Common;

namespace GarlaTro.Infrastructure.MemoryMappedFiles
{
	internal sealed class SystemMemoryMappedFile : IMemoryMappedFile
	{
		#region Fields

		private readonly bool _isNewCreated;
		private readonly MemoryMappedFile _file;
		#endregion

		#region Constructors

		public SystemMemoryMappedFile(MemoryMappedFile file, bool isNewCreated)
		{
			Guard.ArgumentIsNotNull(file, nameof(file));

			_file        = file;
			_isNewCreated = isNewCreated;
		}
		#endregion

		#region Co-Variant Contracts

		public bool IsNewCreated
		{
			get { return _isNewCreated; }
		}

		/// <summary>
		/// DangerousGetHandle adds no reference, so the pointer is only valid until Dispose.
		/// </summary>
		public IntPtr Handle => _file.SafeMemoryMappedFileHandle.DangerousGetHandle();

		public void Dispose()
		{
			_file.Dispose();
		}

		public Stream OpenStream()
		{
			return _file.CreateViewStream();
		}

		/// <summary>
		/// Maps a fresh view on each call and reads a T starting at byte zero, the same place Write
		/// stores it.
		/// </summary>
		public T Read<T>() where T : struct
		{
			using( MemoryMappedViewAccessor viewAccessor = _file.CreateViewAccessor() )
			{
				T value;
				viewAccessor.Read(0, out value);
				return value;
			}
		}

		/// <summary>
		/// Overwrites the first bytes of the map; the accessor throws if T is larger than the space
		/// the view provides.
		/// </summary>
		public void Write<T>(T value) where T : struct
		{
			using( MemoryMappedViewAccessor viewAccessor = _file.CreateViewAccessor() )
			{
				viewAccessor.Write(0, ref value);
			}
		}
		#endregion
	}
}
