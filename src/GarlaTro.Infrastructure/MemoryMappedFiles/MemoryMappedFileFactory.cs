/*
 * Wraps system memory-mapped files as IMemoryMappedFile objects. A map is either created under a
 * random name or opened by name, with creation as the fallback. Each wrapper records whether this
 * call created the map.
 */
using GarlaTro.Infrastructure.Contracts.MemoryMappedFiles;
using BrariVan.Common;
using System;
using System.IO.MemoryMappedFiles;

namespace GarlaTro.Infrastructure.MemoryMappedFiles
{
	internal sealed class MemoryMappedFileFactory : IMemoryMappedFileFactory
	{
		#region Co-Variant Contracts

		public IMemoryMappedFile Create(int capacity)
		{
			// A new GUID string gives each call its own map name, so the result is always flagged
			// as newly created.
			return new SystemMemoryMappedFile(MemoryMappedFile.CreateNew(Guid.NewGuid().ToString(), capacity), true);
		}

		[System.Diagnostics.DebuggerStepThrough]
		public IMemoryMappedFile Create(string name, int capacity)
		{
			Guard.ArgumentIsNotNull(name, nameof(name));

			bool                   isCreated = false;
			MemoryMappedFile file;

			try
			{
				// Opening comes first so that callers using the same name share one map; the
				// capacity argument is ignored on this path.
				file = MemoryMappedFile.OpenExisting(name);
			}
			catch (System.IO.IOException)
			{
				// An IOException from the open, which covers the not-found case, leads to creating
				// the map with the requested capacity.
				file      = MemoryMappedFile.CreateNew(name, capacity);
				isCreated = true;
			}

			return new SystemMemoryMappedFile(file, isCreated);
		}
		#endregion
	}
}
