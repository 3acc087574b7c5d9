/*
 * Declares parsing of stored windows from a Json.NET JObject, optionally limited to given window
 * ids. It also defines the enum of recovery outcomes that goes with that parsing.
 */
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage.Deserialization;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	internal interface IStorableWindowsParser
	{
		/// <summary>
		/// windowsIds is optional and defaults to null, so callers may omit it.
		/// </summary>
		StorableWindowsParsingResult DeserializeWindows(JObject data, string[] windowsIds = null);
	}
}

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage.Deserialization
{
	/// <summary>
	/// NotTried is the first member, so it is the default value of a freshly created status.
	/// </summary>
	public enum StorableWindowsRecoveryStatus
	{
		NotTried,
		Unrecoverable,
		RecoveredSavedFromRunning,
		RecoveredRunningFromSaved,
		RecoveredByReread
	}
}
