/*
 * Records a stage, its progress target and its creation time. Ordering is delegated to the
 * injected strategy, which is how the stage repository's sorted set ranks and deduplicates
 * descriptors.
 */
using System;

using GarlaTro.Magneto.Contracts;

namespace GarlaTro.Magneto.Model.Stage
{
    internal sealed class StageDescriptor : IStageDescriptor, IComparable<IStageDescriptor>
    {
        /// <summary>
        ///     Stage comparison strategy.
        /// </summary>
        private readonly IStageStrategy _strategy;

        public StageDescriptor(IStage stage, IStageStrategy strategy, IUnitProgress unitProgress)
        {
            // Local clock time; descriptors made within one clock tick share a stamp, which is why
            // the strategy needs further tie-breaks.
            this.TimeStamp = DateTime.Now;
            this.Stage = stage;
            _strategy = strategy;
            this.Target = unitProgress;
        }

        /// <summary>
        /// Without a target, the shared empty progress is used.
        /// </summary>
        public StageDescriptor(IStage stage, IStageStrategy strategy)
            : this(stage, strategy, UnitProgress.EmptyProgress)
        {
        }

        public DateTime TimeStamp { get; private set; }

        public IStage Stage { get; private set; }

        public IUnitProgress Target { get; private set; }

        /// <see cref="IComparable{T}.CompareTo"/>
        public int CompareTo(IStageDescriptor other)
        {
            // Comparing uses this instance's strategy, not the other descriptor's.
            return _strategy.Compare(this, other);
        }

        /// <see cref="object.ToString"/>
        public override string ToString()
        {
            return String.Format("(timestamp {0}, stage {1}, target unit progress {2})", TimeStamp, Stage, Target);
        }
    }
}
