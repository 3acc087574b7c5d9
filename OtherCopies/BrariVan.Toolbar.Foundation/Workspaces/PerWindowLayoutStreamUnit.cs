/*
 * Carries a read-only list of storable per-window layout items, kept by reference exactly as
 * passed.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Workspaces
{
	public class PerWindowLayoutStreamUnit
	{
		public PerWindowLayoutStreamUnit(IReadOnlyList<IStorableWindow<IWindowLayoutItem>> windowLayoutItems)
		{
			WindowLayoutItems = windowLayoutItems;
		}

		public IReadOnlyList<IStorableWindow<IWindowLayoutItem>> WindowLayoutItems { get; }
	}
}
