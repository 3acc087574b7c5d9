using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Utility;

namespace GarlaTro.UI.Modularity.ComponentParts
{
    /// <summary>
    /// The base movable parent region controller part
    /// </summary>
    public abstract class BaseMovableParentRegionControllerPart : IParentRegionControllerPart
    {
        /// <summary>
        /// Chains moves so that each one starts only after the previous one has finished. The
        /// second of two quick calls therefore compares against the region the first one assigned.
        /// </summary>
        private readonly TaskContinuation _regionMoveTaskContinuation;
        private readonly TaskScheduler _backgroundTaskScheduler;

        private UiKey _regionKey;


        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseMovableParentRegionControllerPart" /> class.
        /// </summary>
        /// <param name="regionKey">The region key.</param>
        /// <param name="backgroundTaskScheduler">The background task scheduler.</param>
        protected BaseMovableParentRegionControllerPart(UiKey regionKey, TaskScheduler backgroundTaskScheduler)
        {
            _regionKey = regionKey;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _regionMoveTaskContinuation = new TaskContinuation(backgroundTaskScheduler);
        }

        #endregion

        #region IRegionComponentPart Members

        /// <summary>
        /// Occurs when RegionKey property changes
        /// </summary>
        public event System.EventHandler<PropertyChangedEventArgs<UiKey>> RegionKeyChanged;

        /// <summary>
        /// Gets the key of the parent region.
        /// </summary>
        /// <value>A value of <see cref="UiKey" />.</value>
        public UiKey RegionKey => _regionKey;

        /// <summary>
        /// Moves the component to a different parent region.
        /// </summary>
        /// <param name="regionKey">The region key.</param>
        /// <returns>
        /// The actual region key.
        /// </returns>
        public Task<UiKey> MoveToRegion(UiKey regionKey)
        {
            return _regionMoveTaskContinuation.Continue<UiKey>(() => MoveToRegionImpl(regionKey));
        }

        /// <summary>
        /// Assigns a new region key.
        /// </summary>
        /// <param name="regionKey">The region key.</param>
        protected void AssignRegion(UiKey regionKey)
        {
            // The arguments are built before the field is overwritten, so they carry both the old
            // key and the new key.
            PropertyChangedEventArgs<UiKey> arguments = new PropertyChangedEventArgs<UiKey>(_regionKey, regionKey);
            _regionKey = regionKey;

            RaiseEventExtensions.RaiseEvent(this, RegionKeyChanged, arguments);
        }

        private Task<UiKey> MoveToRegionImpl(UiKey regionKey)
        {
            // A move to the current region completes at once. It does not call MoveToRegionCore
            // and raises no event.
            if (_regionKey == regionKey)
            {
                return regionKey.FromValue();
            }

            // The core may end up in a different region than requested, and its returned key
            // becomes the region.
            var task = MoveToRegionCore(_regionKey, regionKey);

            // An already finished task has its region assigned at once, without a scheduled
            // continuation. Result rethrows if that task faulted or was cancelled.
            if (task.IsCompleted)
            {
                if (_regionKey != task.Result)
                {
                    AssignRegion(task.Result);
                }

                return task;
            }

            // Otherwise the region is assigned, and RegionKeyChanged raised, on the background
            // scheduler after the core finishes.
            return task.ContinueSynchronouslyWith(
                regionTask =>
                {
                    if (_regionKey != regionTask.Result)
                    {
                        this.AssignRegion(regionTask.Result);
                    }

                    return regionTask.Result;
                },
                _backgroundTaskScheduler);
        }

        /// <summary>
        /// Moves to region core
        /// </summary>
        /// <param name="oldRegionKey">The old region key.</param>
        /// <param name="newRegionKey">The new region key.</param>
        /// <returns>The actual region key.</returns>
        protected abstract Task<UiKey> MoveToRegionCore(UiKey oldRegionKey, UiKey newRegionKey);

        #endregion
    }
}
