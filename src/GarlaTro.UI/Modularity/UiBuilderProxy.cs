/*
 * Lets callers ask for the builder's building tasks before a builder exists: each request chains
 * onto a TaskCompletionSource filled by SetUiBuildingStatusProvider, so it completes once a
 * builder is set and that builder's own task finishes.
 */
namespace GarlaTro.UI.Modularity
{
    using System.Threading.Tasks;
    using BrariVan.Common;
    using BrariVan.Common.Extensions;

    internal class UiBuilderProxy
    {
        private readonly TaskScheduler _taskScheduler;

        private readonly TaskCompletionSource<IUiBuilder> _proxiedValueTaskCompletionSource = new TaskCompletionSource<IUiBuilder>();

        public UiBuilderProxy(TaskScheduler taskScheduler)
        {
            _taskScheduler = taskScheduler;
        }

        public void SetUiBuildingStatusProvider(IUiBuilder statusProvider)
        {
            // TrySetResult keeps the first builder supplied; later calls are ignored.
            _proxiedValueTaskCompletionSource.TrySetResult(statusProvider);
        }

        public Task<bool> GetBuildingComponentsTask()
        {
            // Unwrap flattens the nested Task<Task<bool>> so the caller sees the builder's result
            // directly.
            return _proxiedValueTaskCompletionSource.Task
                .ContinueSynchronouslyWith(t => t.Result.GetBuildingComponentsTask(), _taskScheduler)
                .Unwrap(_taskScheduler);
        }

        public Task<bool> GetBuildingFactoriesTask()
        {
            return _proxiedValueTaskCompletionSource.Task
                .ContinueSynchronouslyWith(t => t.Result.GetBuildingFactoriesTask(), _taskScheduler)
                .Unwrap(_taskScheduler);
        }
    }
}
