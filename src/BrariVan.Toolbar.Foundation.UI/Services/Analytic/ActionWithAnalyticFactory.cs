using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;

namespace BrariVan.Toolbar.Foundation.UI.Services.Analytic
{
    /// <summary>
    /// Reports the event of a wrapped action each time the action runs: public events go through
    /// the public side of the autopush client (no session needed), private ones through the
    /// signed-in side.
    /// </summary>
    internal class ActionWithAnalyticFactory : IActionWithAnalyticFactory
    {
        private readonly IComprehensiveAutopushAnalyticServiceClient _autopushAnalyticServiceClient;

        public ActionWithAnalyticFactory(IComprehensiveAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
        }

        public Action WrapActionWithAnalyticReport(Action action, Func<IAutopushEventDto> eventProvider, AnalyticType analyticType = AnalyticType.Private)
        {
            return () =>
            {
                Report(eventProvider, analyticType);
                action();
            };
        }

        public Func<Task> WrapFuncWithAnalyticReport(Func<Task> action, Func<IAutopushEventDto> eventProvider, AnalyticType analyticType = AnalyticType.Private)
        {
            return () =>
            {
                Report(eventProvider, analyticType);
                return action();
            };
        }

        private void Report(Func<IAutopushEventDto> eventProvider, AnalyticType analyticType)
        {
            var @event = eventProvider();
            if (analyticType == AnalyticType.Public)
                _autopushAnalyticServiceClient.EnqueuePublicEventPublish(@event);
            else
                _autopushAnalyticServiceClient.EnqueueEventPublish(@event);
        }
    }
}
