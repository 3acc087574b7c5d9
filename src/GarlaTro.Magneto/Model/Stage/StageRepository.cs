/*
 * Keeps active stage descriptors in a sorted set and announces the one that should be shown. Add
 * announces the new descriptor only when it sorts first; Remove announces whatever sorts first
 * afterwards. The set is guarded by a lock, while announcements are made after the lock is
 * released.
 */
using System;

using Common.Logging;
using System.Linq;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace GarlaTro.Magneto.Model.Stage
{
    internal sealed class StageRepository : IStageRepository
    {
        private static readonly ILog Logger = LogManager.GetLogger<StageRepository>();

        /// <summary>
        /// The default comparer uses the descriptors' IComparable, so both order and duplicate
        /// detection come from the strategy; a compare of 0 counts as a duplicate.
        /// </summary>
        private readonly SortedSet<IStageDescriptor> _set;

        private readonly Subject<IStageDescriptor> _stageSubject;

        public StageRepository()
        {
            _set = new SortedSet<IStageDescriptor>();
            _stageSubject = new Subject<IStageDescriptor>();
        }

        /// <see cref="IStageRepository.Stages"/>
        public IObservable<IStageDescriptor> Stages
        {
            get { return _stageSubject; }
        }

        /// <see cref="IStageRepository.Add(IStageDescriptor)"/>
        public void Add(IStageDescriptor descriptor)
        {
            var first = false;
            var logger = Logger;
            lock (_set)
            {
                if (_set.Add(descriptor))
                {
                    logger.DebugFormat("Stage descriptor {0} is added", descriptor);
                }
                else
                {
                    var exception = new InvalidOperationException(string.Format("Cannot add stage descriptor {0}", descriptor));
                    logger.Error(exception);
                    // OnError terminates the subject, so no later stage reaches any subscriber.
                    _stageSubject.OnError(exception);
                }

                // In case the new descriptor is on the top of the queue, publish new current selection
                if (_set.First().Equals(descriptor))
                {
                    first = true;
                }
            }

            // Example: with A first, adding B that sorts before A announces B, while adding C that
            // sorts after A announces nothing.
            if (first)
            {
                logger.DebugFormat("Stage {0} won the selection, switching", descriptor);
                _stageSubject.OnNext(descriptor);
            }
        }

        /// <see cref="IStageRepository.Remove(IStageDescriptor)"/>
        public void Remove(IStageDescriptor descriptor)
        {
            IStageDescriptor item;
            lock (_set)
            {
                if (_set.Remove(descriptor))
                {
                    Logger.DebugFormat("Stage descriptor {0} removed", descriptor);
                }
                else
                {
                    var exception = new InvalidOperationException(string.Format("Cannot remove stage descriptor {0}", descriptor));
                    Logger.Error(exception);
                    _stageSubject.OnError(exception);
                }

                // Null when the set is empty, so removing the last stage announces nothing.
                // Removing the first of {B, A} announces A again.
                item = _set.FirstOrDefault();
            }

            if (item != null)
            {
                Logger.DebugFormat("Switching session to the next one {0}", item);
                _stageSubject.OnNext(item);
            }
        }
    }
}
