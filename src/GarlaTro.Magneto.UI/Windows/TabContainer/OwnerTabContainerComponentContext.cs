using System;
using System.Threading;
using System.Threading.Tasks;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// Holds the container window together with a version counter, letting concurrent calculators
    /// drop UI updates that a newer change has replaced.
    /// </summary>
    internal sealed class OwnerTabContainerComponentContext
    {
        private readonly IMagnetoWindowComponent   _containerComponent;
        private readonly TaskFactory                       _backgroundTaskFactory;
        private readonly TaskFactory                       _uiTaskFactory;
        private          int                               _version;

        public OwnerTabContainerComponentContext(IMagnetoWindowComponent containerComponent, TaskFactory backgroundTaskFactory, TaskFactory uiTaskFactory)
        {
            _containerComponent   = containerComponent;
            _backgroundTaskFactory= backgroundTaskFactory;
            _uiTaskFactory        = uiTaskFactory;
        }

        public IMagnetoWindowComponent ContainerComponent => _containerComponent;

        public TaskFactory UiTaskFactory => _uiTaskFactory;

        public TaskFactory BackgroundTaskFactory => _backgroundTaskFactory;

        /// <summary>
        /// Returns the new value, which callers keep as the token of their pending update; each
        /// call makes every earlier token stale.
        /// </summary>
        public int IncrementVersion(int diff =1)
        {
            return Interlocked.Add(ref _version, diff);
        }

        /// <summary>
        /// Executes the specified <paramref name="getter"/> on UI thread if <paramref name="version"/> is not stale; otherwise nothing will be done.
        /// </summary>
        /// <returns><c>true</c> if <paramref name="getter"/> executed</returns>
        public Task<bool> ExecuteOnUiIfNotStaleAsync<T>(Func<IMagnetoWindowComponent, T> getter, int version)
        {
            // The getter's result is discarded; only whether it ran is reported.
            return _uiTaskFactory.Scheduler.TryStartSynchronously(() =>
                                                                 {
                                                                     // CompareExchange with equal values is an atomic
                                                                     // read; the check runs on the UI thread right before
                                                                     // the write, so a version bumped in the meantime
                                                                     // cancels it.
                                                                     if (Interlocked.CompareExchange(ref _version, 0, 0) == version)
                                                                     {
                                                                         getter(_containerComponent);
                                                                         return true;
                                                                     }
                                                                     return false;
                                                                 });
        }

        /// <summary>
        /// Executes the specified <paramref name="action"/> on UI thread if <paramref name="version"/> is not stale; otherwise nothing will be done.
        /// </summary>
        /// <returns><c>true</c> if <paramref name="action"/> executed</returns>
        public Task<bool> ExecuteOnUiIfNotStaleAsync(Action<IMagnetoWindowComponent> action, int version)
        {
            return _uiTaskFactory.Scheduler.TryStartSynchronously(() =>
                                                                  {
                                                                      if (Interlocked.CompareExchange(ref _version, 0, 0) == version)
                                                                      {
                                                                          action(_containerComponent);
                                                                          return true;
                                                                      }
                                                                      return false;
                                                                  });
        }
        /// <summary>
        /// Executes the specified <paramref name="action"/> if <paramref name="version"/> is not stale; otherwise nothing will be done.
        /// </summary>
        /// <returns><c>true</c> if <paramref name="action"/> executed</returns>
        public bool ExecuteIfNotStale(Action<IMagnetoWindowComponent> action, int version)
        {
            // Runs on the caller's thread with no UI dispatch, so the caller must already be on a
            // thread allowed to touch the window.
            if (Interlocked.CompareExchange(ref _version, 0, 0) == version)
            {
                action(_containerComponent);
                return true;
            }
            return false;
        }
    }
}
