/*
 * Holds one window's parse outcome: its id, its deserialized window, any detected problem and its
 * recovery status, keyed by WindowId when collected into a parsing result.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage.Deserialization
{
    public class StorableWindowsParsingResultEntry
    {
        public string WindowId { get; set; }

        public StorableWindow Window { get; set; }

        public LayoutProblem Problem { get; set; }

        public StorableWindowsRecoveryStatus Recovery { get; set; }
    }
}
