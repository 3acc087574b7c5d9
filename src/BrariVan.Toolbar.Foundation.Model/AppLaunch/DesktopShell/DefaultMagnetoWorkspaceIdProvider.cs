using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.Model.LayoutService;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// Looks at the provided layout to determine which workspace to load
    /// when Magneto is started. Currently, if the toolbar has a default
    /// roaming layout, then the workspace with the same name will be loaded.
    /// Otherwise, the machine name workspace will be loaded.
    /// </summary>
    [ManualRegistration]
    public class DefaultMagnetoWorkspaceIdProvider : IDefaultMagnetoWorkspaceIdProvider
    {
        private readonly ILayoutManager _layoutManager;
        private readonly ISystemEnvironment _systemEnvironment;

        public DefaultMagnetoWorkspaceIdProvider(ILayoutManager layoutManager, ISystemEnvironment systemEnvironment)
        {
            if (layoutManager == null) throw new ArgumentNullException("layoutManager");
            if (systemEnvironment == null) throw new ArgumentNullException("systemEnvironment");

            _layoutManager = layoutManager;
            _systemEnvironment = systemEnvironment;
        }

        /// <summary>
        /// A roaming layout always maps to the fixed workspace "Roaming"; otherwise the machine
        /// name is used, so each machine gets its own workspace.
        /// </summary>
        public async Task<UiKey> GetDefaultWorkspaceId()
        {
            bool isRoaming = await _layoutManager.IsRoamingLayout();

            return UiKey.Create(isRoaming ? "Roaming" : _systemEnvironment.MachineName);
        }
    }
}
