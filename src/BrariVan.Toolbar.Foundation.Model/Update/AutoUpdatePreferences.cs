/*
 * Holds background auto-update settings, a delay window in minutes defaulting to 60 and 300 and a
 * switch that disables background download, and renders them as one line of text.
 */
namespace BrariVan.Toolbar.Foundation.Model.Update
{
	public sealed class AutoUpdatePreferences
	{
		public int MinDelayBeforeBackgroundUpdateInMinutes { get; set; } = 60;

		public int MaxDelayBeforeBackgroundUpdateInMinutes { get; set; } = 300;

		public bool DisableBackgroundUpdateDownload { get; set; } = false;

		public override string ToString()
		{
			return $"{nameof(MinDelayBeforeBackgroundUpdateInMinutes)}: {MinDelayBeforeBackgroundUpdateInMinutes}, {nameof(MaxDelayBeforeBackgroundUpdateInMinutes)}: {MaxDelayBeforeBackgroundUpdateInMinutes}, {nameof(DisableBackgroundUpdateDownload)}: {DisableBackgroundUpdateDownload}";
		}
	}
}
