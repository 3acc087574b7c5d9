/*
 * Persisted snooze state for the update prompt: a UTC deadline and the manifest version it covers,
 * stored as attributes defaulting to null.
 */
using YAXLib;

namespace BrariVan.Toolbar.UI.Screens.ToolbarWarningPopup
{
	[YAXSerializableType]
	public struct ToolbarUpdateNotificationSettings
	{
		[YAXAttributeForClass]
		[YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
		public System.DateTime? SnoozeUntilUtc { get; set; }

		[YAXAttributeForClass]
		[YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
		public string SnoozedManifestVersion { get; set; }
	}
}
