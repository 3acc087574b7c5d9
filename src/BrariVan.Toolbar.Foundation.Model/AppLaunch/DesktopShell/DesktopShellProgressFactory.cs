/*
 * Creates a progress reporter for each observer: every call wraps the observer in a new scheduler
 * and pairs it with a converter got by calling the supplied factory once, so reporters keep
 * separate step state.
 */
using System;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal class DesktopShellProgressFactory : IDesktopShellProgressFactory
    {
        private readonly Func<IConverter<ProgressStep, string>> _progressStepConverterFactory;

        public DesktopShellProgressFactory(Func<IConverter<ProgressStep, string>> progressStepConverterFactory)
        {
            _progressStepConverterFactory = progressStepConverterFactory;
        }

        public IDesktopShellProgress Create(IObserver<DesktopShellProgressDto> observer)
        {
            return new DesktopShellProgress(new DesktopShellProgressScheduler(observer), _progressStepConverterFactory());
        }
    }
}
