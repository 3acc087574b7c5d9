/*
 * Turns a tab transfer object into a display entry holding its title and an icon found by area id,
 * decoded into a WPF bitmap or null.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout
{
	internal class TabInfo : ITabInfo
	{
		public static TabInfo Create(TabDto dto, Dictionary<UiKey, byte[]> areaIcons)
		{
			var displayName = dto.Title;

			// A missing area key leaves the tab without an icon instead of throwing.
			if (!areaIcons.TryGetValue(dto.AreaId, out var iconData))
			{
				iconData = null;
			}

			return new TabInfo(displayName, iconData);
		}

		private TabInfo(string displayName, byte[] icon)
		{
			TabName = displayName;
			TabIcon = CreateImage(icon);
		}

		private static BitmapImage CreateImage(byte[] iconData)
		{
			if (iconData == null)
			{
				return null;
			}

			using (var mem = new MemoryStream(iconData))
			{
				var result = new BitmapImage();
				result.BeginInit();
				// OnLoad reads the whole stream during EndInit, so the image remains usable after
				// the using block disposes the MemoryStream.
				result.CacheOption = BitmapCacheOption.OnLoad;
				result.StreamSource = mem;
				result.EndInit();

				return result;
			}
		}

		public string TabName { get; private set; }

		public BitmapImage TabIcon { get; private set; }
	}
}
