/*
 * Wraps a synchronous action or an asynchronous function so that running it is linked to an
 * analytics report. The event is taken from a provider delegate, so it is built only when needed.
 * The scope is private unless the caller says otherwise.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;

namespace BrariVan.Toolbar.Foundation.UI.Services.Analytic
{
    public interface IActionWithAnalyticFactory
    {
        Action WrapActionWithAnalyticReport(Action action, Func<IAutopushEventDto> eventProvider, AnalyticType analyticType = AnalyticType.Private);
        Func<Task> WrapFuncWithAnalyticReport(Func<Task> action, Func<IAutopushEventDto> eventProvider, AnalyticType analyticType = AnalyticType.Private);
    }
}
