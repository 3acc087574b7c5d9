/*
 * Launch tasks identified by string keys, and a queue that accepts them and can remove or promote
 * a queued task by its key.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy
{
    public interface ILaunchTask
    {
        Task Launch();
        Task Launch(System.Threading.CancellationToken cancellationToken);
        
        Task Task { get; }
        string Key { get; }
    }

    internal interface ILaunchQueueStrategy
    {
        void Enqueue(params ILaunchTask[] launchTasks);

        /// <summary>
        /// The bool result tells whether the removal happened.
        /// </summary>
        bool TryRemoveFromQueue(string launchTaskKey);

        bool TrySetTopPriority(string launchTaskKey);
    }
}
