/*
 * Predicate deciding, per internal splash event, whether it passes the filter.
 */
using GarlaTro.Magneto.Model.Event;

namespace GarlaTro.Magneto.Model.Stage
{
    interface ICurrentStageFilter
    {
        bool Filter(ISplashInternalEvent splashEvent);
    }
}
