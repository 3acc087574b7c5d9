/*
 * Runs the one-time move from old layouts to named layouts against the migration repository. It
 * lists layout ids from the full dump, then sorts them into empty layouts to delete and layouts to
 * keep under a name. Finally it applies the deletions, the names and the applied marker, in that
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration
{
    /// <summary>
    /// Turns the old per-machine and roaming layouts into named layouts, once per user: layouts
    /// without windows are removed, the others get a name ("Roaming" becomes "Roaming Layout", a
    /// machine's layout is named after the machine), and the toolbar version is recorded.
    /// </summary>
    [ManualRegistration]
    internal sealed class MigratorToNamedLayouts : IMigratorToNamedLayouts
    {
        private static readonly ILog Log = LogManager.GetLogger<MigratorToNamedLayouts>();

        private const string RoamingLayoutId = "Roaming";
        private const string RoamingLayoutName = "Roaming Layout";

        private readonly ILayoutMigrationRepository _repository;
        private readonly IToolbarVersionProvider _toolbarVersionProvider;

        public MigratorToNamedLayouts(ILayoutMigrationRepository repository, IToolbarVersionProvider toolbarVersionProvider)
        {
            _repository = repository;
            _toolbarVersionProvider = toolbarVersionProvider;
        }

        public async Task MigrateLayoutStorage()
        {
            if (!await _repository.IsMigrationRequired())
            {
                return;
            }

            // The whole dump is logged before anything changes.
            var dump = await _repository.GetFullLayoutDump();
            Log.Info($"Migrating layouts to named layouts (roaming: {await _repository.IsRoamingLayout()}). Layouts before migration: {dump}");

            // Layout ids are the dump's top-level property names. A dump that parses to a
            // non-object gives no ids, while invalid JSON throws.
            var layoutIds = (JToken.Parse(dump) as JObject)?.Properties().Select(p => p.Name).ToArray() ?? new string[0];
            var emptyLayoutIds = new List<string>();
            var layoutNames = new Dictionary<string, string>();
            foreach (var layoutId in layoutIds)
            {
                if (await _repository.IsEmptyLayout(layoutId))
                {
                    emptyLayoutIds.Add(layoutId);
                }
                else
                {
                    // For example, Roaming becomes Roaming Layout and a layout MACHINE1 keeps the
                    // name MACHINE1.
                    layoutNames[layoutId] = layoutId == RoamingLayoutId ? RoamingLayoutName : layoutId;
                    // Logged only; the window count and update date are not used further.
                    Log.Info($"Layout '{layoutId}' has {(await _repository.GetLayoutWindowIds(layoutId)).Length} windows, last changed {await _repository.GetLayoutUpdateDate(layoutId)}");
                }
            }

            await _repository.DeleteLayouts(emptyLayoutIds);
            await _repository.SetLayoutNames(layoutNames);
            // The marker is set last, so a failure in any earlier step leaves the migration
            // required and it runs again.
            await _repository.SetMigrationApplied(_toolbarVersionProvider.Version);
            Log.Info($"Layouts migrated: {layoutNames.Count} named, {emptyLayoutIds.Count} empty removed");
        }
    }
}
