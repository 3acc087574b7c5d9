/*
 * Publishes desktop shell metadata to Mission Control as one shared observable built in the
 * constructor. A refresh is triggered whenever the apps cache raises Updated, and by a timer that
 * fires at once and then every ten minutes. Each trigger asks the retriever for a new snapshot,
 * and only snapshots that differ from the previous one are passed on. Subscribers share one
 * upstream subscription and get the latest snapshot on arrival, and each subscription first tells
 * the connection notifier that Mission Control is connected.
 */
using System;
using System.Linq;
using System.Reactive.Linq;

using Common.Logging;

using BrariVan.Toolbar.Foundation.Scheduler;

using MissionControlContracts = GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    [ManualRegistration]
    internal sealed class DesktopShellMetadataProvider : IDesktopShellMetadataProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellMetadataProvider>();

        /// <summary>
        /// Timer period that resends metadata even when the cache raises no update. Identical
        /// snapshots are still dropped further down.
        /// </summary>
        private static readonly TimeSpan ForceRefreshPeriod = TimeSpan.FromMinutes(10);


        private readonly IDesktopShellMetadataRetriever _desktopShellMetadatRetriever;
        private readonly IDesktopShellAppsCache _desktopShellAppsCache;
        private readonly ISchedulerProvider _schedulerProvider;
        private readonly IDesktopShellMissionControlConnectionNotifier _desktopShellMissionControlConnectionNotifier;

        public DesktopShellMetadataProvider (IDesktopShellAppsCache desktopShellAppsCache, IDesktopShellMetadataRetriever desktopShellMetadatRetriever, IDesktopShellMissionControlConnectionNotifier desktopShellMissionControlConnectionNotifier,
            ISchedulerProvider schedulerProvider)
        {
            _desktopShellAppsCache = desktopShellAppsCache;
            _schedulerProvider = schedulerProvider;
            _desktopShellMissionControlConnectionNotifier = desktopShellMissionControlConnectionNotifier;
            _desktopShellMetadatRetriever = desktopShellMetadatRetriever;

            // Built once, so every read of MetadataObservable returns the same shared pipeline
            // instead of a separate timer and cache subscription.
            MetadataObservable = CreateMetadataObservable();
        }

        public IObservable<MissionControlContracts.DesktopShellMetadataDto> MetadataObservable { get; private set; }

        private IObservable<MissionControlContracts.DesktopShellMetadataDto> CreateMetadataObservable ()
        {
            // Cache events are moved to the thread pool, so RetrieveMetadata never runs on the
            // thread that raised Updated. DistinctUntilChanged compares each snapshot with the
            // previous one using the DTO's equality, so a tick that finds nothing new emits
            // nothing. Replay(1).RefCount() connects the upstream on the first subscriber and
            // disposes it when the last one leaves. Anyone joining in between gets the most recent
            // snapshot replayed.
            IObservable<MissionControlContracts.DesktopShellMetadataDto> observable = System.Reactive.Linq.Observable.FromEvent(x => _desktopShellAppsCache.Updated += x, x => _desktopShellAppsCache.Updated -= x)
                                                                                                       .ObserveOn(_schedulerProvider.ThreadPool)
                                                                                                       .Merge(
                                                                                                              System.Reactive.Linq.Observable.Timer(TimeSpan.Zero, ForceRefreshPeriod, _schedulerProvider.ThreadPool).Select(x => System.Reactive.Unit.Default))
                                                                                                       .Select(_ => _desktopShellMetadatRetriever.RetrieveMetadata())
                                                                                                       .DistinctUntilChanged()
                                                                                                       .Do(
                                                                                                           m =>
                                                                                                           {
                                                                                                               // Runs once per distinct snapshot, not once per
                                                                                                               // subscriber, because it sits before Replay.
                                                                                                               Log.InfoFormat("Metadata updated. Discovered bundles: {0}", string.Join(", ", m.Bundles.Select(x => x.BundleId)));
                                                                                                           },
                                                                                                           () =>
                                                                                                           {
                                                                                                               Log.Info("Metadata listeners unsubscribed");
                                                                                                           })
                                                                                                       .Replay(1)
                                                                                                       .RefCount();

            return System.Reactive.Linq.Observable.Defer(
                                                  () =>
                                                  {
                                                      Log.DebugFormat("Mission Control requested metadata");

                                                      // Defer runs this block for every subscription, so
                                                      // NotifyConnected is called once per subscriber. The
                                                      // call happens before that subscriber joins the
                                                      // shared sequence and receives the replayed
                                                      // snapshot.
                                                      _desktopShellMissionControlConnectionNotifier.NotifyConnected();

                                                      return observable;
                                                  });
        }
    }
}
