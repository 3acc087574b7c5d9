/*
 * Builds the progress sink for a splash screen. It asks for the planned steps of the info's
 * progress type and wires them, together with a freshly made status converter, into a
 * ProgressMediator. When no steps come back, or anything throws, including the mediator's own
 * argument checks, it returns the shared no-op sink, so callers get a sink instead of an
 * exception.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    internal class ProgressMediatorFactory : IProgressMediatorFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<ProgressMediatorFactory>();

        private readonly IPlannedStepsFactory _plannedStepsFactory;
        private readonly Func<IConverter<IProgressStatus, string>> _progressStatusConverterFactory;

        public ProgressMediatorFactory(IPlannedStepsFactory plannedStepsFactory,
            Func<IConverter<IProgressStatus, string>> progressStatusConverterFactory)
        {
            _plannedStepsFactory = plannedStepsFactory;
            _progressStatusConverterFactory = progressStatusConverterFactory;
        }

        public ILaunchProgress Create(ProgressInfo progressInfo, ISplashScreenProgressViewModel splashScreenViewModel)
        {
            try
            {
                var plannedSteps = _plannedStepsFactory.Create(progressInfo.ProgressType);

                // A null step list means this progress type has no planned steps, so its reports
                // are dropped.
                if (plannedSteps == null)
                {
                    return NoOpLaunchProgress.Instance;
                }

                // Invoked on every call, so each mediator gets its own converter from the
                // delegate.
                var progressStatusConverter = _progressStatusConverterFactory();

                var progressMediator = new ProgressMediator(splashScreenViewModel, progressStatusConverter, plannedSteps);
                return progressMediator;
            }
            catch (Exception exception)
            {
                Log.Error("Cannot create splash screen properly", exception);
                return NoOpLaunchProgress.Instance;
            }
        }
    }
}
