/*
 * Coordinates app launches through a queue strategy obtained from a provider. Batches are ordered
 * by a priority strategy, enqueued together and awaited as a whole, while single launches are
 * enqueued and awaited on their own. The command-line choice of smart launch order is read once,
 * in the constructor. Without that choice, visibility-based ordering is used; with false, requests
 * keep their given order. Tasks are identified by string keys, which callers use to cancel or
 * reprioritize launches.
 */
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy
{
    [ManualRegistration]
    internal class OrderedAppLaunchManager : IOrderedAppLaunchManager
    {
        private static readonly ILog Log = LogManager.GetLogger<OrderedAppLaunchManager>();

        private readonly ICommandLineArguments _commandLineArguments;

        private readonly bool? _useSmartLaunchOrderCmdLine;
        private readonly NonPrioritizedAreaStrategy _nonPrioritizedAreaStrategy;
        private readonly AreaPriorityByVisibilityStrategy _areaPriorityByVisibilityStrategy;
        private readonly ILaunchQueueStrategyProvider _launchQueueStrategyProvider;

        public OrderedAppLaunchManager(
            ICommandLineArguments commandLineArguments,
            NonPrioritizedAreaStrategy nonPrioritizedAreaStrategy,
            AreaPriorityByVisibilityStrategy areaPriorityByVisibilityStrategy,
            ILaunchQueueStrategyProvider launchQueueStrategyProvider)
        {
            _commandLineArguments = commandLineArguments;
            _nonPrioritizedAreaStrategy = nonPrioritizedAreaStrategy;
            _areaPriorityByVisibilityStrategy = areaPriorityByVisibilityStrategy;
            _launchQueueStrategyProvider = launchQueueStrategyProvider;

            // Cached here; GetPriorityStrategy reads only this cached value on each call.
            _useSmartLaunchOrderCmdLine = UseSmartLaunchOrderCmdLine();
        }

        /// <summary>
        /// Completes only after every launch in the batch has finished; if any launch fails, the
        /// returned task faults once all of them have finished.
        /// </summary>
        public async Task LaunchApps(IEnumerable<LaunchTask<UiKey?>> launchRequests)
        {
            IAreaPriorityStrategy priorityStrategy = GetPriorityStrategy();
            LaunchTask<UiKey?>[] prioritizedAppsToLaunch = priorityStrategy.PrioritizeAppsToLaunch(launchRequests);

            Log.Info(
                $"Selected strategy: {priorityStrategy.GetType().Name}. Number of apps to launch: {prioritizedAppsToLaunch.Length}"
            );

            await RunAndWaitBatch(prioritizedAppsToLaunch);

            Log.Info($"All {prioritizedAppsToLaunch.Length} apps launched");
        }

        /// <summary>
        /// Same as LaunchApps but keeps the requests in the given order, skipping the priority
        /// strategy.
        /// </summary>
        public async Task LaunchAppsWithoutStrategy(IEnumerable<LaunchTask<string>> launchRequests)
        {
            LaunchTask<string>[] launchRequestsArr = launchRequests.ToArray();
            Log.Info($"Number of apps to launch: {launchRequestsArr.Length}");

            await RunAndWaitBatch(launchRequestsArr);

            Log.Info($"All {launchRequestsArr.Length} apps launched");
        }

        public async Task LaunchApp(string key, Func<Task> launchAppFunc)
        {
            LaunchTask<string> appToLaunch = new LaunchTask<string>(key, launchAppFunc);
            EnqueueAppsToLaunch(appToLaunch);

            await appToLaunch.Task;
        }

        /// <summary>
        /// The text form of the area id becomes the queue key, so StopWaitingForLaunch and
        /// TrySetTopPriority must be given that same text to reach this launch.
        /// </summary>
        public async Task<T> LaunchApp<T>(UiKey areaId, Func<Task<T>> launchAppFunc)
        {
            LaunchTask<string, T> appToLaunch =
                new LaunchTask<string, T>(areaId.ToString(), launchAppFunc);

            EnqueueAppsToLaunch(appToLaunch);

            return await appToLaunch.TaskWithResult;
        }

        public async Task<T> LaunchApp<T>(string key, Func<Task<T>> launchAppFunc)
        {
            LaunchTask<string, T> appToLaunch =
                new LaunchTask<string, T>(key, launchAppFunc);

            EnqueueAppsToLaunch(appToLaunch);

            return await appToLaunch.TaskWithResult;
        }

        /// <summary>
        /// Depending on the strategy, this removes the key from the queue or cancels its running
        /// launch. It returns a completed task at once and does not wait for any cancellation to
        /// take effect.
        /// </summary>
        public Task StopWaitingForLaunch(string launchTaskKey)
        {
            Log.Info("Trying to stop waiting for launch for key '" + launchTaskKey + "'");
            bool removed = _launchQueueStrategyProvider.GetStrategy().TryRemoveFromQueue(launchTaskKey);

            if (!removed)
            {
                Log.Warn("There is now task with key '" + launchTaskKey + "' in launch queue. Task may be already completed or never added to queue");
            }

            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// The strategy's result is ignored; when no queued task has the key, nothing changes and
        /// only the attempt is logged.
        /// </summary>
        public Task TrySetTopPriority(string launchTaskKey)
        {
            Log.Info("Trying to set top launch priority for key '" + launchTaskKey + "'");
            _launchQueueStrategyProvider.GetStrategy().TrySetTopPriority(launchTaskKey);

            return TaskHelper.CompletedTask;
        }

        private async Task RunAndWaitBatch<T>(LaunchTask<T>[] batch)
        {
            // Enqueuing the whole batch in one call keeps the prioritized order intact, because
            // the limited strategy appends it under a single lock.
            ILaunchTask[] launchTasks = batch.Cast<ILaunchTask>().ToArray();

            EnqueueAppsToLaunch(launchTasks);

            await Task.WhenAll(launchTasks.Select(x => x.Task).ToArray());
        }

        private void EnqueueAppsToLaunch(params ILaunchTask[] launchTasks)
        {
            // The strategy is fetched from the provider on each call rather than stored.
            _launchQueueStrategyProvider.GetStrategy().Enqueue(launchTasks);
        }

        private bool? UseSmartLaunchOrderCmdLine()
        {
            if (_commandLineArguments.UseSmartLaunchOrder.HasValue)
            {
                Log.Info($"Found UseSmartLaunchOrder parameter in cmd arguments with value '{_commandLineArguments.UseSmartLaunchOrder.Value}'");
                return _commandLineArguments.UseSmartLaunchOrder.Value;
            }

            return null;
        }

        /// <summary>
        /// Smart order is on by default; only an explicit false on the command line selects the
        /// non-prioritized strategy.
        /// </summary>
        private bool UseSmartLaunchOrder()
        {
            const bool defaultValue = true;

            if (_useSmartLaunchOrderCmdLine.HasValue)
            {
                return _useSmartLaunchOrderCmdLine.Value;
            }

            return defaultValue;
        }

        private IAreaPriorityStrategy GetPriorityStrategy()
        {
            if (!UseSmartLaunchOrder())
            {
                return _nonPrioritizedAreaStrategy;
            }

            return _areaPriorityByVisibilityStrategy;
        }
    }
}
