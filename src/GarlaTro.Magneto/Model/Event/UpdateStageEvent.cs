using GarlaTro.Magneto.Contracts;
using GarlaTro.Magneto.Model.Stage;

namespace GarlaTro.Magneto.Model.Event
{
    /// <summary>
    ///     A progress-specific event that indicates a new progress target.
    /// </summary>
    internal sealed class UpdateStageEvent : ISplashInternalEvent
    {
        /// <summary>
        /// Neither argument is checked for null; the filter compares Descriptor with the current
        /// stage.
        /// </summary>
        public UpdateStageEvent(IUnitProgress progress, IStageDescriptor stageDescriptor)
        {
            this.Progress = progress;
            this.Descriptor = stageDescriptor;
        }

        /// <summary>
        ///     A progress instance that could be bound to.
        /// </summary>
        public IUnitProgress Progress { get; private set; }

        public IStageDescriptor Descriptor { get; private set; }

        public void Accept(ISplashInternalEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
