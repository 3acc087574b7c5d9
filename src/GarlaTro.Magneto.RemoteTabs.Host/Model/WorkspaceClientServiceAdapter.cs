/*
 * Relays each IWorkspaceClientService operation over an IPC channel to the workspace client at the
 * callback address tied to a host id, while implementing that same interface itself. The channel
 * provider is built lazily the first time any operation runs, and every call goes through it with
 * the shared log context provider. Fire-and-forget operations pass a lambda to Do.
 * Request/response operations wrap the proxy's own Begin/End pair in a Task with FromAsync, run it
 * through Get, and turn it back into an IAsyncResult with ToApm on the background scheduler. The
 * matching End methods unwrap that result with EndAsyncResultTask, passing this class's logger and
 * an error text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Threading;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Contracts.Logging;


namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    /// <summary>
    /// Forwards every call to a channel proxy of the same interface, so callers in this process can
    /// use it wherever the remote service is expected.
    /// </summary>
    internal sealed class WorkspaceClientServiceAdapter : IWorkspaceClientService
    {
        #region Non-public properties

        /// <summary>
        /// Static and shared by all instances; used for the ribbon call traces and the
        /// share-success messages, and handed to EndAsyncResultTask in every End method.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger<WorkspaceClientServiceAdapter>();

        /// <summary>
        /// Handed to ToApm in every Begin method, together with the caller's callback and state.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;
        /// <summary>
        /// Lazy, so no channel provider exists until GetChannel first reads Value. Lazy&lt;T&gt;
        /// with a value factory defaults to thread-safe execution, so concurrent first calls create
        /// the provider once; a factory exception is cached and rethrown on later reads.
        /// </summary>
        private readonly Lazy<IChannelOperationProvider<IWorkspaceClientService>> _workspaceClientChannelProvider;
        /// <summary>
        /// Passed with every Do and Get call, for both one-way and request/response operations.
        /// </summary>
        private readonly ILogContextProvider _logContextProvider;

        #endregion

        /// <summary>
        /// Only stores dependencies; nothing here contacts the workspace client or computes the
        /// callback address.
        /// </summary>
        public WorkspaceClientServiceAdapter(
            IServiceChannelOperationProviderFactory channelOperationProviderFactory,
            IIpcDescriptor ipcDescriptor,
            string magnetoHostId,
            TaskScheduler backgroundTaskScheduler,
            ILogContextProvider logContextProvider
            )
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
            // The lambda captures the factory, descriptor and magnetoHostId, so
            // GetWorkspaceChannelCallbackAddress and Binding are read only when the first
            // operation runs, not at construction.
            _workspaceClientChannelProvider = new Lazy<IChannelOperationProvider<IWorkspaceClientService>>(() => channelOperationProviderFactory.Create<IWorkspaceClientService>(ipcDescriptor.GetWorkspaceChannelCallbackAddress(magnetoHostId),
                                                                                                                                                              ipcDescriptor.Binding));
            _logContextProvider = logContextProvider;
        }

        #region IWorkspaceClientService

        /// <summary>
        /// One-way pattern used by most operations below: the arguments are captured in a closure
        /// that Do later invokes against the channel proxy, and nothing is returned to the caller.
        /// </summary>
        public void WindowsReady(WindowReadyDto[] windowReadyDtos) => Call(x => x.WindowsReady(windowReadyDtos));
        public void NewTabPrepared(OpenNewAreaResponse newTabAreaId) => Call(x => x.NewTabPrepared(newTabAreaId));
        public void ShowRibbonWindow(Rectangle windowRectanglePosition, Rectangle buttonRectanglePosition)
        {
            // Only the two ribbon methods log before forwarding. Rectangles format through
            // Rectangle.ToString, e.g. a window at 10,20 sized 300 by 200 logs as
            // {X=10,Y=20,Width=300,Height=200}.
            Logger.InfoFormat("Calling ShowRibbonWindow({0}, {1})",
                    windowRectanglePosition, buttonRectanglePosition);
            Call(x => x.ShowRibbonWindow(windowRectanglePosition, buttonRectanglePosition));
        }
        public void ShowRibbonWindowForTab(Rectangle windowRectanglePosition, Rectangle buttonRectanglePosition, UiKey activeTabId)
        {
            // Same trace as ShowRibbonWindow, with the active tab key added as the third argument.
            Logger.InfoFormat("Calling ShowRibbonWindowForTab({0}, {1}, {2})",
                    windowRectanglePosition, buttonRectanglePosition, activeTabId);
            Call(x => x.ShowRibbonWindowForTab(windowRectanglePosition, buttonRectanglePosition, activeTabId));
        }

        public void OpenSavedDesktopLayout() => Call(x => x.OpenSavedDesktopLayout());

        public void RequestShutdown() => Call(x => x.RequestShutdown());
        public void OperationFinished(OperationId operationId) => Call(x => x.OperationFinished(operationId));
        public void RequestSetForeground(IntPtr hwnd) => Call(x => x.RequestSetForeground(hwnd));
        public void WindowSaved(WindowLayoutData windowLayout) => Call(x => x.WindowSaved(windowLayout));
        public void LayoutSaved(SaveLayoutRequest saveLayoutRequest) => Call(x => x.LayoutSaved(saveLayoutRequest));

        public void SetRememberedDontAskExitChoice(DontAskExitChoice dontAskChoice) => Call(x => x.SetRememberedDontAskExitChoice(dontAskChoice));

        public void RunningLayoutDiscarded() => Call(x => x.RunningLayoutDiscarded());
        public void WindowDiscarded(UiKey windowId) => Call(x => x.WindowDiscarded(windowId));

        public void WindowClosedAndSaved(WindowLayoutData windowLayout) => Call(x => x.WindowClosedAndSaved(windowLayout));
        public void WindowRemoved(UiKey windowId) => Call(x => x.WindowRemoved(windowId));
        public void WindowsRemoved(UiKey[] windowIds) => Call(x => x.WindowsRemoved(windowIds));
        /// <summary>
        /// WindowDroppedIn and WindowDroppedOut forward identical argument lists, including the
        /// version number and the full running-window snapshot, in the same order they were
        /// received.
        /// </summary>
        public void WindowDroppedIn(long version, WindowDto[] allRunningWindows, UiKey sourceWindowKey, UiKey targetWindowKey, UiKey[] movedTabIds) => Call(x => x.WindowDroppedIn(version, allRunningWindows, sourceWindowKey, targetWindowKey, movedTabIds));
        public void WindowDroppedOut(long version, WindowDto[] allRunningWindows, UiKey sourceWindowKey, UiKey targetWindowKey, UiKey[] movedTabIds) => Call(x => x.WindowDroppedOut(version, allRunningWindows, sourceWindowKey, targetWindowKey, movedTabIds));
        public void TabClosed(UiKey windowId, UiKey tabId) => Call(x => x.TabClosed(windowId, tabId));

        /// <summary>
        /// FromAsync binds the proxy's Begin/End pair into a Task&lt;ShareLayoutResponse&gt; with
        /// null state. The caller's callback and asyncState are not given to the proxy; ToApm
        /// reattaches them to the returned IAsyncResult.
        /// </summary>
        public IAsyncResult BeginShareLayoutAsync(WindowLayoutData[] windows, AsyncCallback callback, object asyncState)
        {
            return this.Call(x => Task.Factory
                                      .FromAsync<WindowLayoutData[], ShareLayoutResponse>(x.BeginShareLayoutAsync,
                                                                                         x.EndShareLayoutAsync,
                                                                                         windows,
                                                                                         null))
                        .ToApm(callback, asyncState, _backgroundTaskScheduler);
        }

        public ShareLayoutResponse EndShareLayoutAsync(IAsyncResult result)
        {
            // The result passed in must be the one returned by BeginShareLayoutAsync, since it is
            // unwrapped as a ShareLayoutResponse task.
            var response = result.EndAsyncResultTask<ShareLayoutResponse>(Logger, "Error while executing sharing layout action");
            // Logged only after EndAsyncResultTask has returned a response.
            Logger.Info("Executing sharing layout action succeeded");
            return response;
        }

        /// <summary>
        /// Uses the two-argument FromAsync overload so that both windows and layoutId reach the
        /// proxy's Begin method, followed by the null state.
        /// </summary>
        public IAsyncResult BeginShareSavedLayoutAsync(WindowLayoutData[] windows, UiKey layoutId, AsyncCallback callback, object asyncState)
        {
            return this.Call(x => Task.Factory
                                      .FromAsync<WindowLayoutData[], UiKey, ShareLayoutResponse>(x.BeginShareSavedLayoutAsync, x.EndShareSavedLayoutAsync, windows, layoutId, null))
                        .ToApm(callback, asyncState, _backgroundTaskScheduler);
        }

        public ShareLayoutResponse EndShareSavedLayoutAsync(IAsyncResult result)
        {
            // Uses the same error and success text as EndShareLayoutAsync, so the log does not
            // tell the two share paths apart.
            var response = result.EndAsyncResultTask<ShareLayoutResponse>(Logger, "Error while executing sharing layout action");
            Logger.Info("Executing sharing layout action succeeded");
            return response;
        }

        public IAsyncResult BeginGetWindowToRunAsync(UiKey windowId, AsyncCallback callback, object asyncState)
        {
            return this.Call(x => Task.Factory
                                      .FromAsync<UiKey, WindowDto>(x.BeginGetWindowToRunAsync,
                                                                   x.EndGetWindowToRunAsync,
                                                                   windowId,
                                                                   null))
                        .ToApm(callback, asyncState, _backgroundTaskScheduler);
        }

        public WindowDto EndGetWindowToRunAsync(IAsyncResult result)
        {
            // Unlike the share methods, no success message is logged; the WindowDto is returned
            // directly.
            return result.EndAsyncResultTask<WindowDto>(Logger, "Error while executing Prepare Window to Run action");
        }

        public IAsyncResult BeginCheckWindowsLayoutsIsChangedAsync(WindowLayoutData[] windowsToCheck, AsyncCallback callback, object asyncState)
        {
            // Same Begin/End wrapping as the share calls, with a Boolean result type.
            return this.Call(x => Task.Factory
                .FromAsync<WindowLayoutData[], Boolean>(x.BeginCheckWindowsLayoutsIsChangedAsync,
                    x.EndCheckWindowsLayoutsIsChangedAsync,
                    windowsToCheck,
                    null))
                .ToApm(callback, asyncState, _backgroundTaskScheduler);
        }

        public Boolean EndCheckWindowsLayoutsIsChangedAsync(IAsyncResult result)
        {
            return result.EndAsyncResultTask<Boolean>(Logger, "Error while executing Check Windows Layouts Is Changed action");
        }

        public IAsyncResult BeginGetWhatsNewListAsync(IEnumerable<UiKey> tabs, AsyncCallback callback, object asyncState)
        {
            // The tab sequence is passed to the proxy's Begin method as received; the generic
            // arguments fix the result as IEnumerable<WhatsNewDto>.
            return this.Call(x => Task.Factory
                .FromAsync<IEnumerable<UiKey>, IEnumerable<WhatsNewDto>>(x.BeginGetWhatsNewListAsync,
                                                                         x.EndGetWhatsNewListAsync,
                                                                         tabs,
                                                                         null))
                .ToApm(callback, asyncState, _backgroundTaskScheduler);
        }

        public IEnumerable<WhatsNewDto> EndGetWhatsNewListAsync(IAsyncResult result)
        {
            return result.EndAsyncResultTask<IEnumerable<WhatsNewDto>>(Logger, "Error while getting what's new items");
        }

        public IAsyncResult BeginLoadWhatsNewImageAsync(Guid id, AsyncCallback callback, object asyncState)
        {
            // Called without this, which is equivalent; the Guid goes to the proxy and the result
            // is a String.
            return Call(x => Task.Factory.FromAsync<Guid, String>(x.BeginLoadWhatsNewImageAsync,
                                                                  x.EndLoadWhatsNewImageAsync,
                                                                  id,
                                                                  null))
                   .ToApm(callback, asyncState, _backgroundTaskScheduler);
        }

        public String EndLoadWhatsNewImageAsync(IAsyncResult completedTask)
        {
            // The parameter is named completedTask but is the IAsyncResult returned by
            // BeginLoadWhatsNewImageAsync.
            return completedTask.EndAsyncResultTask<String>(Logger, "Error while getting what's new image");
        }

        public IAsyncResult BeginMarkAsReadAsync(Guid[] whatsNewIds, AsyncCallback callback, object asyncState)
        {
            // Sends the whole id array in one remote call; the Boolean result is read in
            // EndMarkAsReadAsync.
            return Call(x => Task.Factory.FromAsync<Guid[], Boolean>(x.BeginMarkAsReadAsync,
                                                                     x.EndMarkAsReadAsync,
                                                                     whatsNewIds,
                                                                     null))
                  .ToApm(callback, asyncState, _backgroundTaskScheduler);
        }

        public Boolean EndMarkAsReadAsync(IAsyncResult result)
        {
            return result.EndAsyncResultTask<Boolean>(Logger, "Error while marking what's new items as read");
        }

        public void OpenLearnMore(String articleKey) => Call(x => x.OpenLearnMore(articleKey));

        public void RaiseFeatureUsageEvents(FeatureUsageEventDto[] featureUsageEventDtos) => Call(x => x.RaiseFeatureUsageEvents(featureUsageEventDtos));
        public void WindowTitleChanged(UiKey windowId, string newTitle) => Call(x => x.WindowTitleChanged(windowId, newTitle));
        public void TabTitleChanged(UiKey windowId, UiKey tabId, string newTitle) => Call(x => x.TabTitleChanged(windowId, tabId, newTitle));
        public void WindowActivateChanged(UiKey windowId, bool isActive) => Call(x => x.WindowActivateChanged(windowId, isActive));
        public void TabActiveChanged(UiKey windowId, UiKey tabId, bool isActive) => Call(x => x.TabActiveChanged(windowId, tabId, isActive));
        public void RunningLayoutChanged(WindowDto[] runningWindows) => Call(x => x.RunningLayoutChanged(runningWindows));
        public void SetRememberedLayoutChoice(LayoutChoice layoutChoice) => Call(x => x.SetRememberedLayoutChoice(layoutChoice));

        public void PinWindow(UiKey windowId) => Call(x => x.PinWindow(windowId));
        public void UnpinWindow(UiKey windowId) => Call(x => x.UnpinWindow(windowId));

        public IAsyncResult BeginIsNeedToSaveRunningLayoutAsync(WindowLayoutData[] windowsToCheck, AsyncCallback callback, object asyncState)
        {
            // Same wrapping as BeginCheckWindowsLayoutsIsChangedAsync, over the
            // IsNeedToSaveRunningLayout Begin/End pair of the proxy.
            return this.Call(x => Task.Factory
                .FromAsync<WindowLayoutData[], Boolean>(x.BeginIsNeedToSaveRunningLayoutAsync,
                x.EndIsNeedToSaveRunningLayoutAsync,
                windowsToCheck,
                null))
                .ToApm(callback, asyncState, _backgroundTaskScheduler);
        }

        public Boolean EndIsNeedToSaveRunningLayoutAsync(IAsyncResult result)
        {
            // Calls EndAsyncResultTask through TaskHelper in static form rather than extension
            // syntax; arguments and result type follow the other End methods.
            return TaskHelper.EndAsyncResultTask<Boolean>(result, Logger, "Error while executing IsNeedToSaveRunningLayout action");
        }

        public void WindowStateChanged(UiKey windowId, WindowState windowState) => Call(x => x.WindowStateChanged(windowId, windowState));

        public void LoadLayoutRequested(UiKey id) => Call(x => x.LoadLayoutRequested(id));
        public void LoadNewLayoutRequested(string name) => Call(x => x.LoadNewLayoutRequested(name));
        public void LayoutNameUpdated(UiKey id, string name) => Call(x => x.LayoutNameUpdated(id, name));
        public void OpenLayoutHistory(UiKey layoutId) => Call(x => x.OpenLayoutHistory(layoutId));
        public void LayoutDeleted(UiKey id) => Call(x => x.LayoutDeleted(id));


        public IAsyncResult BeginLayoutSavedAsAsync(UiKey id, String saveAsName, AsyncCallback callback, object asyncState)
        {
            // The generic arguments are the UiKey and String inputs followed by the UiKey result
            // that EndLayoutSavedAsAsync returns.
            return Call(x => Task.Factory.FromAsync<UiKey, String, UiKey>(x.BeginLayoutSavedAsAsync,
                                                                          x.EndLayoutSavedAsAsync,
                                                                          id,
                                                                          saveAsName,
                                                                          null))
                  .ToApm(callback, asyncState, _backgroundTaskScheduler);
        }

        public UiKey EndLayoutSavedAsAsync(IAsyncResult result)
        {
            return result.EndAsyncResultTask<UiKey>(Logger, "Error while executing LayoutSavedAs action");
        }

        #endregion

        #region Non-public methods

        /// <summary>
        /// Overload resolution picks this method for lambdas returning void, such as
        /// x.WindowsReady(...). Each call reads the channel through GetChannel, so the first
        /// operation of any kind creates the lazy provider.
        /// </summary>
        private void Call(Action<IWorkspaceClientService> action) => GetChannel().Do(action, _logContextProvider);
        /// <summary>
        /// Picked for lambdas returning Task&lt;TResult&gt;, which is what every Begin method
        /// passes after FromAsync. The Task returned by Get is what ToApm then converts.
        /// </summary>
        private Task<TResult> Call<TResult>(Func<IWorkspaceClientService, Task<TResult>> getter) => GetChannel().Get(getter, _logContextProvider);

        /// <summary>
        /// Reading Value runs the constructor's factory lambda once; later calls return the same
        /// provider instance.
        /// </summary>
        private IChannelOperationProvider<IWorkspaceClientService> GetChannel() => _workspaceClientChannelProvider.Value;

        #endregion
    }
}
