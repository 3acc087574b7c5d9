/*
 * A shared do-nothing IList<T> used only as a write target. Add, Insert, RemoveAt, Clear, Remove
 * and the indexer setter accept calls without storing anything, and Remove returns true. Every
 * read throws NotSupportedException: enumeration, Contains, CopyTo, IndexOf and the indexer
 * getter. Count is 0 and IsReadOnly is false.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Controls.GridBox
{
	[ExcludeFromCodeCoverage]
	internal class ListStub<T> : IList<T>
	{
		public static readonly ListStub<T> Instance = new ListStub<T>();

		private ListStub()
		{
		}

		public IEnumerator<T> GetEnumerator()
		{
			throw new System.NotSupportedException();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			throw new System.NotSupportedException();
		}

		public void Add(T item)
		{
		}

		public void Clear()
		{
		}

		public bool Contains(T item)
		{
			throw new System.NotSupportedException();
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			throw new System.NotSupportedException();
		}

		public bool Remove(T item)
		{
			return true;
		}

		public int Count { get; private set; }

		public bool IsReadOnly { get; private set; }

		public int IndexOf(T item)
		{
			throw new System.NotSupportedException();
		}

		public void Insert(int index, T item)
		{
		}

		public void RemoveAt(int index)
		{
		}

		public T this[int index]
		{
			get { throw new System.NotSupportedException(); }
			set { }
		}
	}
}
