/*
 * State of an app while it launches: its message, a task for the running app, bring-to-front,
 * waits that wrap user-input functions, and a cancellable Launch.
 */
using BrariVan.Toolbar.Applications.Contracts;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication;

public interface IAppLaunchingState
{
    ILaunchMessage LaunchMessage { get; }
    Task<IRunningApplication> Launching { get; }
    void BringToFront();
    Task<T> WaitFor<T>(System.Func<Task<T>> getUserInputFunc);
    Task WaitFor(System.Func<Task> getUserInputFunc);
    Task<IRunningApplication> Launch(System.Threading.CancellationToken cancellationToken);
}
