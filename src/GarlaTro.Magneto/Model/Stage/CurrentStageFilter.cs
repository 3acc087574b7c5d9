/*
 * Decides whether an internal event may pass. It remembers the stage from the latest
 * StageChangeEvent and rejects UpdateStageEvents whose descriptor does not compare equal to it;
 * every other event passes. Filter resets the shared result, visits the event and reads the result
 * back, all under one lock.
 */
using GarlaTro.Magneto.Model.Event;

namespace GarlaTro.Magneto.Model.Stage
{
    internal sealed class CurrentStageFilter : ISplashInternalEventVisitor, ICurrentStageFilter
    {
        private IStageDescriptor _current;

        private bool _result;

        public void Visit(AdjustSizeAndPositionEvent splashEvent)
        {
        }

        public void Visit(AdjustPositionEvent splashEvent)
        {
        }

        public void Visit(AdjustSizeEvent splashEvent)
        {
        }

        public void Visit(AdjustWindowStateEvent splashEvent)
        {
        }

        public void Visit(StageChangeEvent splashEvent)
        {
            _current = splashEvent.Descriptor;
        }

        public void Visit(OnInternalShutdownEvent shutdownEventEvent)
        {
        }

        public void Visit(UpdateStageEvent updateEvent)
        {
            // Allow update only for the current stage
            if (updateEvent.Descriptor.CompareTo(_current) != 0)
            {
                _result = false;
            }
        }

        public bool Filter(ISplashInternalEvent splashEvent)
        {
            // The lock is needed because _result and _current are fields shared by all callers;
            // concurrent filters would overwrite each other's result.
            lock (this)
            {
                _result = true;
                splashEvent.Accept(this);
                return _result;
            }
        }
    }
}
