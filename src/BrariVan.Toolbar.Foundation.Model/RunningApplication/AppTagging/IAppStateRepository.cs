/*
 * Looks up app state, launch message and application record by instance id, mostly in Try form
 * that returns a bool with an out value.
 */
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;

internal interface IAppStateRepository
{
    bool TryGetApplicationState(string appInstanceId, out ApplicationState state);
    bool TryGetAppLaunchMessage(string toolbarAppInstanceId, out ILaunchMessage launchMessage);
    ApplicationState? GetApplicationState(string appInstanceId);
    bool TryGetApplicationRecord(string appInstanceId, out IApplicationRecord applicationRecord);
}
