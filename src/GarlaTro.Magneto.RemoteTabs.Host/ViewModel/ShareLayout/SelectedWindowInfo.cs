/*
 * Snapshots a window for the share-layout view: the factory maps each of the window's tabs through
 * TabInfo.Create with the shared icon lookup, and the private constructor copies the window's id
 * and title.
 */
using System.Collections.Generic;
using System.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
	internal class SelectedWindowInfo : ISelectedWindowInfo
	{
		public static SelectedWindowInfo Create(WindowDto window, Dictionary<UiKey, byte[]> areaIcons)
		{
			var tabs = window.GetTabs().Select(tab => TabInfo.Create(tab, areaIcons));

			return new SelectedWindowInfo(window, tabs);
		}

		private SelectedWindowInfo(WindowDto window, IEnumerable<ITabInfo> tabs)
		{
			WindowId = window.WindowId;
			WindowName = window.Title;
			// ToArray runs the lazy Select exactly once, so every tab icon is decoded here rather
			// than on each enumeration.
			Tabs = tabs.ToArray();
		}

		public UiKey WindowId { get; private set; }

		public string WindowName { get; private set; }

		public ITabInfo[] Tabs { get; private set; }

		public bool IsSingleTabWindow => Tabs.Length == 1;
	}
}
