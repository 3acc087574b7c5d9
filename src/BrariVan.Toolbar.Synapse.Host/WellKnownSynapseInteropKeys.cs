/*
 * Fixed set of interop names for the toolbar's own services, shared as a static field.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Synapse.Host
{
	public static class WellKnownSynapseInteropKeys
	{
		/// <summary>
		/// Uses the default string comparer, so lookups are case-sensitive and ordinal: an entry
		/// differing only in letter case does not match.
		/// </summary>
		public static readonly HashSet<string> ToolbarServices = new HashSet<string>
		{
			"BrariVan.Toolbar",
			"BrariVan.Toolbar.Browser",
			"BrariVan.Toolbar.Opus.Service",
			"BrariVan.Toolbar.Plexus.SynapseBridge",
			"BrariVan.UserInactivity.UserInactivityService",
			"BrariVan.UserMon",
			"BrariVan.Synapse.Host",
			"BrariVan.Synapse.Broker",
			"BrariVan.BrandBar",
			"GarlaTro.PreferencesService",
			"GarlaTro.EntitlementsService",
			"GarlaTro.MisService",
			"GarlaTro.Magneto.MissionControl",
			"GarlaTro.Magneto.Toolbar",
			"GarlaTro.Magneto.Ambassador",
			"GarlaTro.Magneto.MissionControlForAmbassador",
			"BrariVan.Magneto.Web.BrowserWindowManager",
			"BrariVan.Magneto.Web.BrowserApplicationManager"
		};
	}
}
