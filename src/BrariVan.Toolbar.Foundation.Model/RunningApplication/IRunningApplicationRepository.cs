/*
 * Repository of application running states, found by launchable or app key. It raises events for
 * state changes and for instances starting and closing, and returns array snapshots filtered by
 * status.
 */
using BrariVan.Toolbar.Applications.Contracts;
using System;



namespace BrariVan.Toolbar.Foundation.Model.RunningApplication;

public interface IRunningApplicationRepository
{
    event Action<IApplicationRunningState, ApplicationStateChangedArgs> RunningApplicationStateChanged;
    event Action<IApplicationRunningState, IRunningApplication> ApplicationInstanceStarted;

    event Action<IApplicationRunningState, IRunningApplication, ApplicationClosedEventArgs>
        ApplicationInstanceClosed;

    IApplicationRunningState GetOrCreateApplicationRunningState(ILaunchable launchable);

    bool TryGetApplicationRunningState(string appKey, out IApplicationRunningState state);

    IApplicationRunningState[] GetRunningApplications();
    IApplicationRunningState[] GetNarrowSessionApplications();
    IApplicationRunningState[] GetStartingApplications();
    IApplicationRunningState[] GetRunningOrStartingApplications();
    /// <summary>
    /// Looks up an instance by both app key and instance id, with the result in an out parameter.
    /// </summary>
    bool TryGetRunningApplication(string appKey, string appInstanceId, out IRunningApplication instance);
}
