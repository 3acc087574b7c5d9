/*
 * A one-shot signal: Unloaded completes the first time Finish is called.
 */
using System.Threading.Tasks;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal class UnloadingWorkspaceOperation
    {
        private readonly TaskCompletionSource<bool> _unloadedTaskCompletionSource = new TaskCompletionSource<bool>();

        public void Finish()
        {
            // TrySetResult makes any later Finish call a no-op instead of throwing.
            _unloadedTaskCompletionSource.TrySetResult(true);
        }

        public Task Unloaded => _unloadedTaskCompletionSource.Task;
    }
}
