using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Synchronization;
using BrariVan.Toolbar.Foundation.Workspaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;

/// <summary>
/// Registered by hand; Initialize must run before layout updates can reach area watchers.
/// </summary>
[ManualRegistration]
public class WindowsLayoutWatcher : IWindowsLayoutNotifier, IToolbarApplicationService
{
    private readonly IPerWindowLayoutStreamProvider _perWindowLayoutStreamProvider;
    /// <summary>
    /// One subject per area key. A subject lives until a layout update no longer lists its area,
    /// then it is completed, disposed and removed.
    /// </summary>
    private readonly Dictionary<UiKey, Subject<AppAreaDescriptor>> _unloadAreaWatchers = new();
    private readonly ReaderWriterLockSlim _readerWriterLock = new();

    private static readonly ILog Log = LogManager.GetLogger(typeof(WindowsLayoutWatcher));

    public WindowsLayoutWatcher(IPerWindowLayoutStreamProvider perWindowLayoutStreamProvider)
    {
        this._perWindowLayoutStreamProvider = perWindowLayoutStreamProvider;
    }

    public Task Initialize()
    {
        // The subscription is never disposed, so this service keeps listening for the rest of its
        // lifetime.
        _perWindowLayoutStreamProvider.PerWindowLayoutStream.Subscribe(OnLayoutUpdated);
        return TaskHelper.CompletedTask;
    }

    /// <summary>
    /// Exceptions are logged and not rethrown, so one bad update does not end the layout
    /// subscription.
    /// </summary>
    private void OnLayoutUpdated(PerWindowLayoutStreamUnit layoutStreamUnit)
    {
        try
        {
            ListenAppAreaDescriptors(layoutStreamUnit);
        }
        catch (Exception ex)
        {
            Log.Error("Failed to notify app descriptor stream", ex);
        }
    }

    private void ListenAppAreaDescriptors(PerWindowLayoutStreamUnit layoutStreamUnit)
    {
        // Only the running side of each pair counts; pairs with a null Running item are skipped.
        IEnumerable<IWindowLayoutItem> runningLayoutItems = layoutStreamUnit.WindowLayoutItems
            .Select(pair => pair.Running)
            .Where(item => item != null);

        using (_readerWriterLock.GetReadLock())
        {
            // To avoid unsafe access while enumerating the subjects dictionary,
            // snapshot the dictionary key collections and enumerate that stable snapshot.
            List<UiKey> allAreaIds = _unloadAreaWatchers.Keys.ToList();
            // Copy the remaining UiKey set (allAreaIds) and use that instead
            // So we can remove any watchers that should be notified as closed.
            List<UiKey> closedAreaIds = _unloadAreaWatchers.Keys.ToList();

            // First - handle notifications of matched UiKeys meaning they have not (yet)
            // closed and can be notified that they changed.
            foreach (IWindowLayoutItem item in runningLayoutItems)
            foreach (UiKey areaId in allAreaIds)
            {
                // Area mappings are keyed by the key's string form, so lookups go through
                // ToString.
                string areaIdStr = areaId.ToString();

                if (item.AreaToAppKeyMapping.ContainsKey(areaIdStr))
                {
                    _unloadAreaWatchers[areaId].OnNext(item.GetAreaDescriptor(areaIdStr));
                    // Remove on a list only drops the first match; each key appears once in this
                    // snapshot, so one call is enough.
                    closedAreaIds.Remove(areaId);
                }
            }

            // Second - for UiKeys that did not match, we can assume they are closed
            // so notify them that it's completed and then remove it.
            foreach (UiKey notRunningAppAreaId in closedAreaIds)
            {
                // Completing before Dispose lets subscribers see the end of the stream; after
                // Dispose the subject can no longer signal.
                _unloadAreaWatchers[notRunningAppAreaId].OnCompleted();
                _unloadAreaWatchers[notRunningAppAreaId].Dispose();
                _unloadAreaWatchers.Remove(notRunningAppAreaId);
            }
        }
    }

    /// <summary>
    /// Repeated calls for the same key return the same subject, so every caller sees one shared
    /// stream. If no layout update mentions the area, the next update completes it.
    /// </summary>
    public IObservable<AppAreaDescriptor> SubscribeAreaClosing(UiKey areaId)
    {
        // Takes the write lock because it may add a dictionary entry.
        using (_readerWriterLock.GetWriteLock())
        {
            if (_unloadAreaWatchers.TryGetValue(areaId, out Subject<AppAreaDescriptor> item))
            {
                return item;
            }

            var subject = new Subject<AppAreaDescriptor>();
            _unloadAreaWatchers[areaId] = subject;
            return subject;
        }
    }
}
