/*
 * Passes the toolbar context and the last login name from the startup context to the user name
 * provider. Any exception is logged and swallowed so startup goes on, and the returned task is
 * already complete.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
    class PropagateStartupContextStep : IStartupStep
    {
        private readonly IUserNameProvider _userNameProvider;
        
        private static readonly ILog Log = LogManager.GetLogger<PropagateStartupContextStep>();

        public PropagateStartupContextStep(IUserNameProvider userNameProvider)
        {
            _userNameProvider = userNameProvider;
            
        }

        public Task Perform(StartupContext startupContext)
        {
            try
            {
                _userNameProvider.Initialize(startupContext.ToolbarContext, startupContext.LastLoginName);
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to propagate startup context", ex);
            }

            // Returns an already-finished task because the work above is synchronous.
            return TaskHelper.CompletedTask;
        }

        public string Description { get; }
    }
}
