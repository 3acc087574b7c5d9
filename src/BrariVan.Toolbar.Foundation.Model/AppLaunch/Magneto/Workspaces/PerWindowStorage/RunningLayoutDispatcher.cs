/*
 * Saves running window layouts only when they differ from the last save, and compares a running
 * layout with a saved one. Both operations build a fingerprint: windows are sorted by window id,
 * each is hashed with a list of field names to ignore, and the hashes are joined with commas. The
 * last saved fingerprint lives in a lock-guarded field that starts empty, so a first save with no
 * windows is skipped unless forced.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;

[ManualRegistration]
public class RunningLayoutDispatcher : IRunningLayoutDispatcher
{
    private static readonly ILog Log = LogManager.GetLogger<RunningLayoutDispatcher>();
    private readonly IStorableWindowRepository _storableWindowRepository;
    private readonly string[] _runningWindowFieldsToIgnore;
    private readonly string[] _savedWindowFieldsToIgnore;
    private string _savedRunningLayoutHash = "";
    private readonly object _hashSync = new();

    public RunningLayoutDispatcher(IStorableWindowRepository storableWindowRepository)
    {
        _storableWindowRepository = storableWindowRepository;

        // Ignore list used when saving the running layout. Unlike the saved-layout list, it also
        // skips location and isSelected. All names are lowercased before use.
        _runningWindowFieldsToIgnore = new[]
        {
            "AreaToTagsMapping",
            "AreaToContextIdsMapping",
            "UpdatedOn",
            "isChanged",
            "isActive",
            "isSelected",
            "location",
            "unloadedOnTimestamp",
            "openedOnEpochTimestamp",
            "isUnloaded"
        }.Select(f => f.ToLowerInvariant()).ToArray();

        _savedWindowFieldsToIgnore = new[]
        {
            "AreaToTagsMapping",
            "AreaToContextIdsMapping",
            "UpdatedOn",
            "isChanged",
            "isActive",
            "unloadedOnTimestamp",
            "openedOnEpochTimestamp",
            "isUnloaded"
        }.Select(f => f.ToLowerInvariant()).ToArray();
    }

    public async Task SaveRunningLayout(IEnumerable<StorableWindow> windowsToUpdateEnumerable, bool force = false)
    {
        // Materializes the input once, so hashing and the bulk update see the same windows without
        // enumerating the source twice.
        var windowsToUpdate = windowsToUpdateEnumerable as StorableWindow[] ?? windowsToUpdateEnumerable.ToArray();

        var newLayoutHash = ComputeLayoutHash(windowsToUpdate.Select(w => w.Running), _runningWindowFieldsToIgnore);
        lock (_hashSync)
        {
            // force bypasses the comparison. The fingerprint is recorded inside the lock before
            // the awaited write, so a concurrent call with the same layout is skipped rather than
            // writing twice.
            if (!force && _savedRunningLayoutHash == newLayoutHash)
            {
                Log.Info("Skipping running layout save because layout was not changed");
                return;
            }
            _savedRunningLayoutHash = newLayoutHash;
        }

        await _storableWindowRepository.BulkUpdateRunning(windowsToUpdate);
    }

    public bool IsRunningLayoutChanged(IEnumerable<WindowLayoutItem> runningLayoutWindows, IEnumerable<WindowLayoutItem> savedLayoutWindows)
    {
        // Both sides use the saved-layout ignore list, so differences in location or selection
        // alone still count as a change.
        var newLayoutHash = ComputeLayoutHash(runningLayoutWindows, _savedWindowFieldsToIgnore);
        var storedLayoutHash = ComputeLayoutHash(savedLayoutWindows, _savedWindowFieldsToIgnore);

        return newLayoutHash != storedLayoutHash;
    }

    private string ComputeLayoutHash(IEnumerable<WindowLayoutItem> windows, string[] windowFieldsToIgnore)
    {
        // Sorting by window id makes the fingerprint independent of input order; for example,
        // windows B,A and A,B give the same string.
        var hashes = windows.OrderBy(w => w.Dto.WindowId.ToString()).Select(w => WindowHashingUtility.ComputeHash(w, windowFieldsToIgnore));
        return string.Join(",", hashes);
    }
}
