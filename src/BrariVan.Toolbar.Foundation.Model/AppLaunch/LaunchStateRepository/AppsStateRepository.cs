/*
 * Keeps an in-memory record of each launched app instance's state, keyed by app instance id and
 * driven by launch event streams. Initialize subscribes the handlers. A launching event stores a
 * Starting record, and a launched event replaces it with a Running record that carries the running
 * application. Cancelled, failed and closed events remove the entry. The query methods only read
 * the concurrent dictionary, so they can run while event callbacks write on other threads. An id
 * with no entry reads as Stopped or null, and nothing is recorded until Initialize has subscribed.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages;
using BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchStateRepository
{
    [ManualRegistration]
    internal class AppsStateRepository : IAppStateRepository, IToolbarApplicationService
    {
        /// <summary>
        /// Holds one record per app instance id. A state change replaces the whole record instead
        /// of changing it in place.
        /// </summary>
        private readonly ConcurrentDictionary<string, ApplicationRecord> _applicationStates = new ConcurrentDictionary<string, ApplicationRecord>();
        private readonly IAppLaunchEventProvider _appLaunchEventProvider;

        public AppsStateRepository(IAppLaunchEventProvider appLaunchEventProvider)
        {
            _appLaunchEventProvider = appLaunchEventProvider;
        }

        public Task Initialize()
        {
            // Note we listen also to launching messages to set state to starting!
            _appLaunchEventProvider.LaunchingEvents.Subscribe(AppStarted);
            // A launched event overwrites the Starting record stored under the same id, so one
            // instance never has two entries.
            _appLaunchEventProvider.LaunchedEvents.Subscribe(AppLaunched);

            // All three end events carry a launch message, so they are merged into one stream of
            // instance ids and each ends in the same removal.
            _appLaunchEventProvider.LaunchCancelledEvents
                .Select(message => message.LaunchMessage)
                .Merge(_appLaunchEventProvider.LaunchFailedEvents.Select(message => message.LaunchMessage))
                .Merge(_appLaunchEventProvider.AppClosedEvents.Select(message => message.LaunchMessage))
                .Select(message => message.AppInstanceId)
                .Subscribe(AppClosed);
            // The subscriptions are registered synchronously, so there is no async work left to
            // await.
            return TaskHelper.CompletedTask;
        }

        private void AppStarted(LaunchingEventMessage eventMessage)
        {
            var id = eventMessage.LaunchMessage.AppInstanceId;
            // A starting instance has no running application yet, so that field stays null until
            // the launched event replaces the record.
            var record = new ApplicationRecord(ApplicationState.Starting, eventMessage.LaunchMessage, null);
            // Indexer assignment overwrites any earlier record for the id, for example when a
            // launch is repeated under the same id.
            _applicationStates[id] = record;
        }

        private void AppLaunched(LaunchedEventMessage eventMessage)
        {
            var id = eventMessage.LaunchMessage.AppInstanceId;
            var record = new ApplicationRecord(ApplicationState.Running, eventMessage.LaunchMessage, eventMessage.RunningApplication);
            _applicationStates[id] = record;
        }

        private void AppClosed(string appInstanceId)
        {
            // TryRemove returns false for an id that was never stored or is already gone, so a
            // close after a failure does nothing.
            _applicationStates.TryRemove(appInstanceId, out _);
        }

        public bool TryGetApplicationRecord(string appInstanceId, out IApplicationRecord applicationRecord)
        {
            if (_applicationStates.TryGetValue(appInstanceId, out var result))
            {
                applicationRecord = result;
                return true;
            }
            applicationRecord = null;
            return false;
        }

        public bool TryGetApplicationState(string appInstanceId, out ApplicationState state)
        {
            if (_applicationStates.TryGetValue(appInstanceId, out var applicationRecord))
            {
                state = applicationRecord.State;
                return true;
            }
            // The stored records only hold Starting or Running, so a missing id reports Stopped
            // with a false return.
            state = ApplicationState.Stopped;
            return false;
        }

        public bool TryGetAppLaunchMessage(string toolbarAppInstanceId, out ILaunchMessage launchMessage)
        {
            if (_applicationStates.TryGetValue(toolbarAppInstanceId, out var applicationRecord))
            {
                launchMessage = applicationRecord.LaunchMessage;
                return true;
            }
            launchMessage = null;
            return false;
        }

        public ApplicationState? GetApplicationState(string appInstanceId)
        {
            // Unlike TryGetApplicationState, a missing id gives null here rather than Stopped,
            // while a starting instance gives Starting.
            return TryGetApplicationState(appInstanceId, out var state) ? state : (ApplicationState?)null;
        }

        private class ApplicationRecord : IApplicationRecord
        {
            public ApplicationRecord(ApplicationState state, ILaunchMessage launchMessage, IRunningApplication runningApplication)
            {
                State = state;
                LaunchMessage = launchMessage;
                RunningApplication = runningApplication;
            }

            public ApplicationState State { get; }

            public ILaunchMessage LaunchMessage { get; }

            public IRunningApplication RunningApplication { get; }
        }
    }
}
