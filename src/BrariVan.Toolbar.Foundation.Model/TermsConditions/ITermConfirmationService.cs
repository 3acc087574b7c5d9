/*
 * Asks for confirmation of unaccepted terms and answers with a bool. App terms are tied to a
 * launch message and report splash-screen progress. General terms use a performance monitor and a
 * window context. Two observable streams publish app-terms-confirming and preaccepted events.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;

namespace BrariVan.Toolbar.Foundation.Model.TermsConditions
{
    public interface ITermConfirmationService
    {
        Task<bool> AskConfirmationForUnacceptedAppTerms(ILaunchMessage launchMessage, ISplashScreenProgressTracker progressTracker);

        Task<bool> AskConfirmationForUnacceptedGeneralTerms(IPerformanceMonitor performanceMonitor, IWindowContextReference windowContext);

        IObservable<AppTermsConfirmingEvent> AppTermsConfirmingEvents { get; }

        IObservable<AppTermsPreacceptedEvent> TermPreacceptedEvents { get; }
    }
}
