using GarlaTro.Magneto.Model.Event;

namespace GarlaTro.Magneto.Model.Stage
{
    /// <summary>
    ///     An event that indicates that there's been a change in stage.
    /// </summary>
    internal sealed class StageChangeEvent : ISplashInternalEvent
    {
        /// <summary>
        ///     Constructs event instance.
        /// </summary>
        /// <param name="descriptor">
        ///     Stage descriptor.
        /// </param>
        public StageChangeEvent(IStageDescriptor descriptor)
        {
            // The descriptor is stored as given, without a null check.
            this.Descriptor = descriptor;
        }

        /// <summary>
        ///     Stage descriptor.
        /// </summary>
        public IStageDescriptor Descriptor { get; private set; }

        /// <see cref="ISplashInternalEvent.Accept"/>
        public void Accept(ISplashInternalEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
