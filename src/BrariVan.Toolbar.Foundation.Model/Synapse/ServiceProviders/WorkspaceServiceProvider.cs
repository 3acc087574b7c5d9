/*
 * Carries Synapse workspace requests to the workspace manager. Most methods check their
 * identifier, log the request and delegate one call. OpenWorkspace also records a layout-open
 * analytics event and waits until the merged workspace reports that it has loaded. Many methods
 * are virtual and Log is a protected field, so a subclass can replace behaviour and reuse the same
 * logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout;
using BrariVan.Toolbar.Synapse.Client.Provide;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders
{
    public class WorkspaceServiceProvider : IWorkspaceServiceProvider
    {
        private readonly IWorkspaceManager _workspaceManager;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        /// <summary>
        /// Per-instance and protected, unlike the static loggers of the other providers, so derived
        /// classes log under this type's name.
        /// </summary>
        protected ILog Log = LogManager.GetLogger<WorkspaceServiceProvider>();

        public WorkspaceServiceProvider(IWorkspaceManager workspaceManager, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _workspaceManager = workspaceManager;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
        }

        /// <summary>
        /// Rejects a null workspace or a null area-to-app mapping; the inner layout map is passed
        /// through as given.
        /// </summary>
        public async Task OpenWorkspace(WorkspaceDto workspaceDto, KeyValuePair<string,string>[] areaToAppKeyMapping, KeyValuePair<string, string>[] areaToInnerLayoutMap)
        {
            if (workspaceDto == null)
            {
                throw new ArgumentNullException(nameof(workspaceDto));
            }
            if (areaToAppKeyMapping == null)
            {
                throw new ArgumentNullException(nameof(areaToAppKeyMapping));
            }
            Log.Info($"Processing open workspace request: [wkspId: {workspaceDto.WorkspaceId}, name: {workspaceDto.Name}]");
            // The analytics event is enqueued before the merge, so it is recorded even if the
            // merge later fails.
            _autopushAnalyticServiceClient.EnqueueEventPublish(
                LayoutActionEvent.Create(
                    LayoutAction.Open,
                    LayoutActionSource.Interop,
                    LayoutSelectionType.SavedLayout
                )
            );
            // LaunchReferrer.Synapse marks this launch as coming from Synapse.
            var launchRequestResult = await _workspaceManager.MergeWorkspace(
                workspaceDto, 
                areaToAppKeyMapping,
                areaToInnerLayoutMap,
                LaunchReferrer.Synapse);
            // Awaiting Loaded as well as the merge means the caller's task finishes only once the
            // workspace has loaded, not merely when the launch is accepted.
            await launchRequestResult.Loaded;
        }

        public void ActivateWindow(UiKey windowId)
        {
            // An empty UiKey counts as missing and is reported as ArgumentNullException, matching
            // the null checks in OpenWorkspace.
            if (windowId.IsEmpty)
            {
                throw new ArgumentNullException(nameof(windowId));
            }

            Log.Info($"Processing {nameof(ActivateWindow)} request: [windowId: {windowId}]");
            _workspaceManager.ActivateWindow(windowId);
        }

        public virtual void DeleteWindow(UiKey windowId)
        {
            if (windowId.IsEmpty)
            {
                throw new ArgumentNullException(nameof(windowId));
            }
            Log.Info($"Processing {nameof(DeleteWindow)} request: [windowId: {windowId}]");
            _workspaceManager.DeleteWindow(windowId);
        }

        public virtual Task<IEnumerable<UiKey>> SaveWindows(UiKey[] windowIds)
        {
            // All ids are joined into one comma-separated log line, so three windows give a single
            // entry listing all three.
            Log.Info($"Processing SaveWindows request: [windowIds: {string.Join(", ", windowIds)}]");
            return _workspaceManager.SaveWindows(windowIds);
        }

        public virtual void ForceDeleteWindows(UiKey[] windowIds)
        {
            Log.Info($"Processing ForceDeleteWindows request: [windowIds: {string.Join(", ", windowIds)}]");
            _workspaceManager.ForceDeleteWindows(windowIds);
        }
        
        /// <summary>
        /// Unlike the other single-window methods, no empty-key check runs here; the key and the
        /// force flag go to the manager as received.
        /// </summary>
        public void CloseWindow(UiKey windowId, bool force)
        {
            Log.Info($"Processing {nameof(CloseWindow)} request: [windowId: {windowId}, force: {force}]");
            _workspaceManager.CloseWindow(windowId, force);
        }

        public void BringWorkspaceToFront(UiKey workspaceId)
        {
            if (workspaceId.IsEmpty)
            {
                throw new ArgumentNullException(nameof(workspaceId));
            }
            Log.Info($"Processing {nameof(BringWorkspaceToFront)} request: [wkspId: {workspaceId}]");
            _workspaceManager.BringWorkspaceToFront(workspaceId);
        }

        /// <summary>
        /// The id is only validated and logged; the manager call takes no argument.
        /// </summary>
        public virtual void SaveWorkspace(UiKey workspaceId)
        {
            if (workspaceId.IsEmpty)
            {
                throw new ArgumentNullException(nameof(workspaceId));
            }
            Log.Info($"Processing {nameof(SaveWorkspace)} request: [wkspId: {workspaceId}]");
            _workspaceManager.SaveWorkspace();
        }

        public Task<WindowReadyDto> OpenNewTab(TabDto tab, string siblingOf, string appKey)
        {
            // siblingOf arrives as a string and is turned into a UiKey with UiKey.Create before
            // delegation.
            return _workspaceManager.OpenNewTab(tab, UiKey.Create(siblingOf), appKey);
        }

        /// <summary>
        /// All layout arguments, including relativePercentage and target, are forwarded unchanged,
        /// without validation here.
        /// </summary>
        public Task<WindowReadyDto> OpenNewArea(TabDto area, UiKey relativeTo, bool keepHostSize, int relativePercentage, NewAreaTarget target, string appKey)
        {
            return _workspaceManager.OpenNewArea(area, relativeTo, keepHostSize, relativePercentage, target, appKey);
        }

        /// <summary>
        /// The pin methods check the key but, unlike most methods here, write no log entry.
        /// </summary>
        public virtual void PinWindow(UiKey windowId)
        {
            if (windowId.IsEmpty)
            {
                throw new ArgumentNullException(nameof(windowId));
            }
            _workspaceManager.PinWindow(windowId);
        }

        public virtual void UnpinWindow(UiKey windowId)
        {
            if (windowId.IsEmpty)
            {
                throw new ArgumentNullException(nameof(windowId));
            }
            _workspaceManager.UnpinWindow(windowId);
        }
        /// <summary>
        /// newPinnedIndex is passed through unchecked; this method places no limit on its range.
        /// </summary>
        public virtual void ChangeWindowPinnedOrder(UiKey windowId, int newPinnedIndex)
        {
            if (windowId.IsEmpty)
            {
                throw new ArgumentNullException(nameof(windowId));
            }
            _workspaceManager.ChangeWindowPinnedOrder(windowId, newPinnedIndex);
        }


    }
}
