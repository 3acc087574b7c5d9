/*
 * Identifies one launched instance of an entry point by its key and an instance id string, with
 * value equality and a hash over both.
 */
using System;
using BrariVan;
using BrariVan.Common;
using BrariVan.Common.Helpers;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	public sealed class EntryPointInstanceDescriptor : IEquatable<EntryPointInstanceDescriptor>
	{
		private readonly UiKey _entryPointId;
		private readonly string _entryPointInstanceId;

		public EntryPointInstanceDescriptor(UiKey entryPointId, string entryPointInstanceId)
		{
			// Only the instance id is guarded; the entry point key is stored unchecked.
			Guard.ArgumentIsNotNull(entryPointInstanceId, "entryPointInstanceId");
			_entryPointId = entryPointId;
			_entryPointInstanceId = entryPointInstanceId;
		}

		public UiKey EntryPointId
		{
			get { return _entryPointId; }
		}

		public string EntryPointInstanceId
		{
			get { return _entryPointInstanceId; }
		}

		public override string ToString()
		{
			return string.Format("{0}({1})", _entryPointId, _entryPointInstanceId);
		}

		public bool Equals(EntryPointInstanceDescriptor other)
		{
			// The key is compared with UiKey's == operator and the instance id ordinally as a
			// string.
			return other != null && other._entryPointId == _entryPointId && other._entryPointInstanceId == _entryPointInstanceId;
		}

		public override bool Equals(Object obj)
		{
			return Equals(obj as EntryPointInstanceDescriptor);
		}

		public override int GetHashCode()
		{
			return HashCodeHelper.GetHashCode(_entryPointId, _entryPointInstanceId);
		}
	}
}
