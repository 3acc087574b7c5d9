/*
 * Supplies a boolean prerequisite that says whether the startup layout restore succeeded; the
 * restore starts once, in the constructor, and every request gets the same task.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    internal sealed class RestoreLayoutProvider : IPrerequisiteProvider<bool>
    {
        private static readonly ILog Logger = LogManager.GetLogger<RestoreLayoutProvider>();

        private readonly Task<bool> _valueTask;

        public RestoreLayoutProvider(IMissionControlLayoutController layoutController, TaskScheduler backgroundTaskScheduler, bool skipRestoration)
        {
            Guard.ArgumentIsNotNull(layoutController, "layoutController");
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, "backgroundTaskScheduler");

            Logger.InfoFormat("RestoreLayoutProvider({0}={1})", "skipRestoration", skipRestoration);
 
            // Skipping restoration counts as success; otherwise the value is true when loading
            // ended with no exception and false when it faulted.
            _valueTask = skipRestoration
                ? ThreadingExtensions.TrueTask
                : layoutController.LoadLayoutAsync()
                            .ContinueSynchronouslyWith(task => task.Exception == null, backgroundTaskScheduler);
        }

        public Task<bool> GetValueAsync(IPrerequisite prerequisite)
        {
            return _valueTask;
        }
    }
}
