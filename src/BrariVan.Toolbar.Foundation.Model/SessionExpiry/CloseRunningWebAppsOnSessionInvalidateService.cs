/*
 * Ties web-app sessions to the toolbar session: Initialize subscribes to the context's
 * Authenticated and SessionInvalidating events and then completes at once. On invalidation, an
 * async operation that invalidates web-app sessions is registered. On authentication, the web-app
 * sessions for the new session are restored on the thread pool without being awaited.
 */
using BrariVan.Toolbar.Foundation.ToolbarContext;
namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    using System.Threading.Tasks;

    using Foundation.ToolbarContext;

    [ManualRegistration]
    public class CloseRunningWebAppsOnSessionInvalidateService : IToolbarApplicationService
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly IWebAppsSessionInvalidationService _webAppsSessionInvalidationService;

        public CloseRunningWebAppsOnSessionInvalidateService(IToolbarContext toolbarContext, IWebAppsSessionInvalidationService webAppsSessionInvalidationService)
        {
            _toolbarContext = toolbarContext;
            _webAppsSessionInvalidationService = webAppsSessionInvalidationService;
        }

        public Task Initialize()
        {
            // Handlers are added on each call, so this is meant to run once per instance.
            _toolbarContext.Authenticated += ToolbarContextOnAuthenticated;
            _toolbarContext.SessionInvalidating += ToolbarContextOnSessionInvalidating;
            return TaskHelper.CompletedTask;
        }

        private void ToolbarContextOnSessionInvalidating(RegisterAsyncOperation registerAsyncOperation)
        {
            // The invalidation is not run inside the handler; it is handed over through the
            // supplied callback as an async operation.
            registerAsyncOperation(() =>
                                       _webAppsSessionInvalidationService.InvalidateSessionForWebAppsSafe());
        }

        private void ToolbarContextOnAuthenticated(ISession session)
        {
            // The restore is started on the thread pool and not awaited, so the Authenticated
            // handler returns at once and its outcome is not observed here.
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => _webAppsSessionInvalidationService.RestoreSessionForWebAppsSafe(session)));
        }
    }
}
