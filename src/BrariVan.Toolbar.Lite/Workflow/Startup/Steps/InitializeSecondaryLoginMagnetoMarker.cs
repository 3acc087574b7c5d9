/*
 * A startup step that runs only when the command-line arguments carry a user number. It then
 * builds a secondary-login status from that number and the current session and passes it to the
 * workspace manager. The work runs through TaskHelper.RunOnThreadPool, and any exception inside it
 * is logged as a warning instead of failing startup. Without a user number nothing is sent.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps
{
    internal class InitializeSecondaryLoginMagnetoMarker : IStartUpStep
    {
        private static readonly ILog Log = LogManager.GetLogger<InitializeSecondaryLoginMagnetoMarker>();

        private readonly IWorkspaceManager _workspaceManager;

        private readonly ILiteCommandLineArgumentsProvider _argumentsProvider;
        private readonly IToolbarContext _toolbarContext;

        public InitializeSecondaryLoginMagnetoMarker(
            IWorkspaceManager workspaceManager, 
            ILiteCommandLineArgumentsProvider argumentsProvider, 
            IToolbarContext toolbarContext)
        {
            _workspaceManager = workspaceManager;
            _argumentsProvider = argumentsProvider;
            _toolbarContext = toolbarContext;
        }

        public Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
        {
            return TaskHelper.RunOnThreadPool(() =>
            {
                try
                {
                    // A user number marks this as a secondary login. When it is absent, the marker
                    // state is left untouched.
                    if (_argumentsProvider.LiteCommandLineArguments.UserNumber.HasValue)
                    {
                        // Session data comes from the injected context, not from the Perform
                        // argument. LastLoginTime is null when there is no session or no last
                        // login time; otherwise the UTC time is converted to local time. When
                        // Session is null the whole UserName chain short-circuits to null. A null
                        // UserLogin throws at ToLower, and that exception ends up in the catch
                        // below.
                        SecondaryLoginStatusDto secondaryLoginMagneto = new SecondaryLoginStatusDto
                        {
                            LastLoginTime = _toolbarContext.Session?.LastLoginTimeUtc?.LocalDateTime,
                            UserId = _argumentsProvider.LiteCommandLineArguments.UserNumber.Value,
                            UserName = WebssoIdMasker.MaskWebSsoId(_toolbarContext?.Session?.UserLogin.ToLower()),
                        };

                        _workspaceManager.SetSecondaryLoginMagnetoUiState(secondaryLoginMagneto);
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn("Failed to initialize secondary login magneto ui state", ex);
                }
            });
        }

        public string Description => "Initializing Secondary Login Marker";

        public IProgressStatus Report => null;
    }
}
