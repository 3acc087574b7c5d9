/*
 * Subscribes a handler to the secondary login service's Authorized event when Initialize runs. On
 * each such event, it builds a status object from the toolbar context's current session and hands
 * it to the workspace manager. Initialize must run before a login for that login to be pushed, and
 * it returns an already completed task. No state is kept beyond the three injected services.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.UI.Services
{
    /// <summary>
    /// Pushes the current session's login state to workspaces after each secondary login.
    /// </summary>
    [ManualRegistration]
    internal class SecondaryLoginMagnetoUiStateManager : IToolbarApplicationService
    {
        private static readonly ILog Log = LogManager.GetLogger<SecondaryLoginMagnetoUiStateManager>();

        private readonly ISecondaryLoginService _secondaryLoginService;

        private readonly IWorkspaceManager _workspaceManager;

        private readonly IToolbarContext _toolbarContext;

        public SecondaryLoginMagnetoUiStateManager(ISecondaryLoginService secondaryLoginService, 
            IWorkspaceManager workspaceManager,
            IToolbarContext toolbarContext)
        {
            _secondaryLoginService = secondaryLoginService;
            _workspaceManager = workspaceManager;
            _toolbarContext = toolbarContext;
        }
        
        public Task Initialize()
        {
            // Each call to Initialize adds one more handler, and nothing here removes it.
            _secondaryLoginService.Authorized += OnSecondaryLogin;
            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// Takes its data from the toolbar context's session, not from the session passed in.
        /// Failures are only logged, so the login itself is unaffected.
        /// </summary>
        private void OnSecondaryLogin(ISession session)
        {
            try
            {
                // The session reads use null-conditional access, so a missing session or login
                // time gives a null LastLoginTime, and a missing session passes null to the
                // masker.
                var dto = new SecondaryLoginStatusDto
                {
                    LastLoginTime = _toolbarContext.Session?.LastLoginTimeUtc?.LocalDateTime,
                    UserId = 1, 
                    UserName = Domain.Shared.WithProd.Login.Models.WebssoIdMasker.MaskWebSsoId(_toolbarContext?.Session?.UserLogin),
                };

                // Any exception thrown here or while building the object is caught below.
                _workspaceManager.SetSecondaryLoginMagnetoUiState(dto);
            }
            catch (Exception e)
            {
                Log.Warn("Failed to initialize secondary login magneto ui state", e);
            }
        }
    }
}
