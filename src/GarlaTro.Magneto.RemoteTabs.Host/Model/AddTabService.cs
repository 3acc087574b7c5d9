/*
 * Opens a tab when the user asks for one. If the ribbon window service reports Available, the
 * request goes to the workspace client service, which shows the ribbon window at the given window
 * and button positions. Otherwise a blank tab is opened through the workspace manager, and once
 * that finishes the client service is told to fill it. That second path never blocks the caller:
 * the workspace manager's task is continued on the injected background scheduler, and failures
 * there are only logged.
 */
using BrariVan.Shell.Contracts.Modularity;
using System;
using System.Drawing;
using System.Threading.Tasks;
using Common.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.UI;
using GarlaTro.Magneto.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal sealed class AddTabService : IAddTabService
    {
        public AddTabService(IWorkspaceManager workspaceManager,
            IWorkspaceClientService workspaceClientService,
            IRibbonWindowStatusService ribbonWindowStatusService,
            TaskScheduler backgroundTaskScheduler)
        {
            _workspaceManager = workspaceManager;
            _workspaceClientService = workspaceClientService;
            _ribbonWindowStatusService = ribbonWindowStatusService;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }
        private static readonly ILog Logger = LogManager.GetLogger<AddTabService>();

        public void AddTabRequested(UiKey activeTabComponentKey, Rectangle windowPosition, Rectangle newTabButtonPosition)
        {
            // The ribbon window is used only when its status is Available;
            // any other status falls back to opening a blank tab.
            if (IsRibbonWindowServiceAvailable)
            {
                RequestShowRibbonWindowForNewTab(activeTabComponentKey, windowPosition, newTabButtonPosition);
                return;
            }

            OpenNewTab(activeTabComponentKey);
        }

        private void OpenNewTab(UiKey activeTabComponentKey)
        {
            // Each blank tab gets a fresh area key, which becomes the AreaId of the TabDto sent to
            // the workspace manager.
            UiKey tabAreaId = UiKey.Create();

            TabDto newTab = new TabDto {AreaId = tabAreaId, Title = "New Tab", IsActive = true};

            // The method returns as soon as the continuation is queued, so callers cannot tell
            // when or whether the tab opened.
            _workspaceManager.OpenNewTab(newTab, activeTabComponentKey, null)
                .ContinueWith((t) =>
                {
                    OpenNewAreaResponse result = default(OpenNewAreaResponse);
                    bool success = false;
                    try
                    {
                        // Wait rethrows a faulted or canceled task as an AggregateException, so
                        // both cases land in the catch below and leave success false.
                        t.Wait();
                        result = t.Result;
                        success = true;
                    }
                    catch (Exception e)
                    {
                        Logger.Error("Failed to open new Tab", e);
                    }
                    // NewTabPrepared runs only after the tab was opened. Its own failures are
                    // logged with a separate message, so the log shows which of the two steps
                    // failed.
                    if (success)
                    {
                        
                        try
                        {
                            _workspaceClientService.NewTabPrepared(result);
                        }
                        catch (Exception e)
                        {
                            Logger.Error("Failed to fill new Tab with content", e);
                        }
                    }
                }, _backgroundTaskScheduler);
            
        }

        private void RequestShowRibbonWindowForNewTab(UiKey activeTabComponentKey, Rectangle windowPosition, Rectangle newTabButtonPosition)
        {
            _workspaceClientService.ShowRibbonWindowForTab(windowPosition, newTabButtonPosition, activeTabComponentKey);
        }

        private bool IsRibbonWindowServiceAvailable
        {
            get
            {
                return _ribbonWindowStatusService.Status ==
                       RibbonWindowAvailabilityStatus.Available;
            }
        }

        private readonly IWorkspaceManager _workspaceManager;
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly IRibbonWindowStatusService _ribbonWindowStatusService;
        private readonly TaskScheduler _backgroundTaskScheduler;
    }
}
