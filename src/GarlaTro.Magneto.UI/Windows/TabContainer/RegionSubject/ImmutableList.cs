/*
 * An array-backed list whose Add and Remove build a new copied array and a new instance, leaving
 * the old instance's contents unchanged. This is what lets BaseRegionSubject swap lists
 * atomically.
 */
using System;

using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace GarlaTro.Magneto.UI.Windows.TabContainer.RegionSubject
{
	#region Class: ImmutableList

	internal class ImmutableList<T>
	{
		private readonly T[] _data;

		public ImmutableList()
		{
			_data = new T[0];
		}

		public ImmutableList(T[] data)
		{
			_data = data;
		}

		public T[] Data
		{
			get { return _data; }
		}

		public ImmutableList<T> Add(T value)
		{
			var newData = new T[_data.Length + 1];
			Array.Copy(_data, newData, _data.Length);
			newData[_data.Length] = value;
			return new ImmutableList<T>(newData);
		}

		public ImmutableList<T> Remove(T value)
		{
			int index = IndexOf(value);
			if (index < 0)
			{
				// A missing value returns the same instance, so the CompareExchange in Unsubscribe
				// still succeeds.
				return this;
			}

			var newData = new T[_data.Length - 1];
			Array.Copy(_data, 0, newData, 0, index);
			// Removing index 1 from [a, b, c] copies one element before it and one after it,
			// giving [a, c].
			Array.Copy(_data, index + 1, newData, index, _data.Length - index - 1);
			return new ImmutableList<T>(newData);
		}

		public int IndexOf(T value)
		{
			for (int i = 0; i < _data.Length; i++)
			{
				// Matches on the stored element's Equals, and only the first match is returned.
				if (_data[i].Equals(value))
				{
					return i;
				}
			}
			return -1;
		}
	}

	#endregion
}
