/*
 * A List<T> that also implements IRangeList<T>. The explicit interface members forward to List's
 * own range methods, so callers holding the interface get plain List behaviour.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System;
using BrariVan.Scaffolding.Collections;

namespace BrariVan.Scaffolding.Collections
{
	[SuppressMessage("ReSharper", "IdentifierTypo"), SuppressMessage("ReSharper", "InconsistentNaming")]
	public class RangeList<T> : List<T>, IRangeList<T>
	{
		public RangeList()
		{ }

		public RangeList(Int32 capacity)
			: base(capacity)
		{ }

		public RangeList(IEnumerable<T> collection)
			: base(collection)
		{ }

		/// <summary>
		/// Inside this explicit implementation, this.AddRange binds to List&lt;T&gt;.AddRange and
		/// not back to this member, so it does not recurse. The same holds for the other two
		/// forwarders.
		/// </summary>
		void IRangeList<T>.AddRange(IEnumerable<T> items)
		{
			this.AddRange(items);
		}

		void IRangeList<T>.InsertRange(Int32 startIndex, IEnumerable<T> items)
		{
			this.InsertRange(startIndex, items);
		}

		void IRangeList<T>.RemoveRange(Int32 startIndex, Int32 count)
		{
			this.RemoveRange(startIndex, count);
		}
	}
}
