/*
 * Exposes workspace and window operations over Plexus interop. Each RPC unpacks the generated
 * request message, turns ids into UiKey values and JSON strings into domain objects, hands the
 * work to a workspace provider, and maps any result back into a generated response message.
 * Command-style methods call the provider factory on every request. Status, layout and
 * window-event streams come from lazily created providers and are piped into the caller's channel
 * with the call's cancellation token. Overloaded Convert helpers map domain enums and stream units
 * onto generated types and throw ArgumentOutOfRangeException for values they do not map.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Workspaces;
using BrariVan.Toolbar.Synapse.Client.Provide;
using Generated.BrariVan;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;
using Plexus;
using Plexus.Channels;
using Plexus.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using WorkspaceStatus = Generated.BrariVan.WorkspaceStatus;
using WindowEvent = Generated.BrariVan.WindowEvent;
using WindowEventType = Generated.BrariVan.WindowEventType;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    /// <summary>
    /// A single instance implements the generated client interface and every per-method interface
    /// listed here, so this one object serves all of these workspace RPCs.
    /// </summary>
    internal sealed class WorkspaceServiceImpl : ToolbarClient.IWorkspaceServiceImpl,
                                                 WorkspaceService.IOpenWorkspaceImpl,
                                                 WorkspaceService.IGetWorkspaceStatusImpl,
                                                 WorkspaceService.IGetWorkspaceStatusStreamImpl,
                                                 WorkspaceService.IBringWorkspaceToFrontImpl,
                                                 WorkspaceService.ISaveWorkspaceImpl,
                                                 WorkspaceService.IActivateWindowImpl,
                                                 WorkspaceService.IGetDesktopLayoutStreamImpl,
                                                 WorkspaceService.IAddWindowsImpl,
                                                 WorkspaceService.IGetPerWindowLayoutImpl,
                                                 WorkspaceService.IGetPerWindowLayoutStreamImpl,
                                                 WorkspaceService.IGetWindowEventsStreamImpl,
                                                 WorkspaceService.IPinWindowImpl,
                                                 WorkspaceService.IUnpinWindowImpl,
                                                 WorkspaceService.IChangeWindowPinnedOrderImpl,
                                                 WorkspaceService.IDeleteWindowImpl,
                                                 WorkspaceService.ISaveWindowsImpl,
                                                 WorkspaceService.IForceDeleteWindowsImpl,
                                                 WorkspaceService.ICloseWindowImpl
    {
        // The factory is invoked on each call rather than once at construction, so every unary
        // method uses whatever provider the factory returns at that moment.
        private readonly Func<IWorkspaceServiceProvider> _workspaceServiceProviderFactory;
        // The remaining dependencies are Lazy, so each provider is created on first use by a
        // method that needs it, not when this service is built.
        private readonly Lazy<IWorkspaceStatusProvider> _workspaceStatusProvider;
        private readonly Lazy<ILegacyLayoutStreamProvider> _legacyLayoutStreamProvider;
        private readonly Lazy<IWindowEventsStreamProvider> _windowEventsStreamProvider;
        private readonly Lazy<IPlexusPerWindowLayoutProvider> _plexusPerWindowLayoutProvider;
        private readonly Lazy<IPerWindowLayoutConverter> _perWindowLayoutConverter;
        private readonly Lazy<IWorkspaceManager> _workspaceManager;

        private static readonly ILogger Log = LogManager.GetLogger<WorkspaceServiceImpl>();

        public WorkspaceServiceImpl(Func<IWorkspaceServiceProvider> workspaceServiceProviderFactory,
                                    Lazy<IWorkspaceStatusProvider> workspaceStatusProvider,
                                    Lazy<ILegacyLayoutStreamProvider> legacyLayoutStreamProvider,
                                    Lazy<IWindowEventsStreamProvider> windowEventsStreamProvider,
                                    Lazy<IPlexusPerWindowLayoutProvider> plexusPerWindowLayoutProvider,
                                    Lazy<IPerWindowLayoutConverter> perWindowLayoutConverter,
                                    Lazy<IWorkspaceManager> workspaceManager)
        {
            _workspaceServiceProviderFactory = workspaceServiceProviderFactory;
            _workspaceStatusProvider = workspaceStatusProvider;
            _legacyLayoutStreamProvider = legacyLayoutStreamProvider;
            _windowEventsStreamProvider = windowEventsStreamProvider;
            _plexusPerWindowLayoutProvider = plexusPerWindowLayoutProvider;
            _perWindowLayoutConverter = perWindowLayoutConverter;
            _workspaceManager = workspaceManager;
        }

        public async Task<Empty> OpenWorkspace(OpenWorkspaceRequest request, MethodCallContext context)
        {
            Log.Info("OpenWorkspace called {{{0}}}", context);
            // The workspace and the area mapping arrive as JSON strings; malformed JSON throws
            // here and the call fails before the provider is reached.
            var workspace = JsonConvert.DeserializeObject<WorkspaceDto>(request.SerializedWorkspace);
            var areaToAppKeyMapping = JsonConvert.DeserializeObject<KeyValuePair<string, string>[]>(request.SerializedAreaMapping);
            // Area layouts are optional: a null, empty or whitespace-only value is passed on as
            // null without being parsed.
            var areaLayouts = string.IsNullOrWhiteSpace(request.SerializedAreaLayouts) ? null : JsonConvert.DeserializeObject<KeyValuePair<string, string>[]>(request.SerializedAreaLayouts);
            // The open is awaited, so the caller's call completes only after the provider's task
            // finishes, and any exception it raises fails the call.
            await _workspaceServiceProviderFactory().OpenWorkspace(workspace, areaToAppKeyMapping, areaLayouts);
            Log.Debug("OpenWorkspace completed {{{0}}}", context);
            return new Empty();
        }

        public async Task<WorkspaceStatusResponse> GetWorkspaceStatus(WorkspaceId request, MethodCallContext context)
        {
            Log.Info("GetWorkspaceStatus({0}) called {{{1}}}", request.Value, context);
            // An id that UiKey.Create rejects makes this call fail, unlike SaveWindows, which
            // skips unparseable ids.
            var rawValue = await _workspaceStatusProvider.Value.GetWorkspaceStatus(UiKey.Create(request.Value));
            // Builds the same shape as the WorkspaceStatusResult overload of Convert: the window
            // states travel as one JSON string, not as typed fields.
            var response = new WorkspaceStatusResponse()
            {
                Status = Convert(rawValue.Status),
                WorkspaceWindowStates = JsonConvert.SerializeObject(rawValue.WorkspaceWindowStates)
            };

            Log.Debug("GetWorkspaceStatus({0}) completed with result {1} {{{2}}}", request.Value, response.Status, context);
            return response;
        }

        public async Task GetWorkspaceStatusStream(WorkspaceId request, IWritableChannel<WorkspaceStatusResponse> responseStream, MethodCallContext context)
        {
            Log.Info("GetWorkspaceStatusStream({0}) called {{{1}}}", request.Value, context);
            // Each status result is mapped through the WorkspaceStatusResult overload of Convert
            // before it is written to the channel; an unmapped status throws inside Select and
            // ends the stream with an error.
            await _workspaceStatusProvider.Value.GetWorkspaceStatusStream(UiKey.Create(request.Value)).Select(Convert).PipeAsync(responseStream, context.CancellationToken);
            Log.Debug("GetWorkspaceStatusStream({0}) completed {{{1}}}", request.Value, context);
        }

        public async Task GetDesktopLayoutStream(Empty request, IWritableChannel<DesktopLayoutResponse> responseStream, MethodCallContext context)
        {
            Log.Info("GetDesktopLayoutStream() called {{{0}}}", context);
            // DistinctUntilChanged compares consecutive converted messages, which generated
            // protobuf messages compare by value, so a layout unit that serializes to the same
            // three JSON strings as the previous one is not sent again.
            await _legacyLayoutStreamProvider.Value.DesktopLayoutStream.Select(Convert).DistinctUntilChanged().PipeAsync(responseStream, context.CancellationToken).ConfigureAwait(false);
            Log.Debug("GetDesktopLayoutStream() completed {{{0}}}", context);
        }

        public async Task<AddWindowsResponse> AddWindows(AddWindowsRequest request, MethodCallContext context)
        {
            Log.Info("AddWindows called {{{0}}}", context);
            // Each converted layout is paired with its open type, in the order the windows appear
            // in the request.
            var windowsToOpenAndType = new List<Tuple<WindowLayoutItem, WindowOpenType>>();
            for (var i = 0; i < request.Windows.Count; i++)
            {
                var addWindowItem = request.Windows[i];
                // All checks and conversions run before anything is merged: if window 2 of 3 uses
                // RunningOrSaved, the call throws and none of the three windows is added.
                if (addWindowItem.OpenWindowState == WindowStateType.RunningOrSaved)
                {
                    // RunningOrSaved is rejected here with the window's index because the
                    // WindowStateType Convert overload has no mapping for it and would only report
                    // the bare value.
                    throw new ArgumentOutOfRangeException(nameof(addWindowItem.OpenWindowState), addWindowItem.OpenWindowState, $"RunningOrSaved can't be used in AddWindows request for {i}-th window");
                }

                try
                {
                    // Both the layout conversion and the state conversion sit inside the try, so a
                    // failure from either is rethrown wrapped with the window's zero-based index.
                    var windowsToOpen = _perWindowLayoutConverter.Value.Convert(addWindowItem.WindowInfo);
                    windowsToOpenAndType.Add(Tuple.Create(windowsToOpen, Convert(addWindowItem.OpenWindowState)));
                }
                catch (Exception ex)
                {
                    throw new Exception($"Failed to {i}-th window from AddWindowsRequest", ex);
                }
            }

            // Two awaits: the first gets the merge result, and the second waits on its Loaded
            // task, so the response is sent only once the merged windows have loaded.
            await (await _workspaceManager.Value.MergeWindows(windowsToOpenAndType)).Loaded;
            Log.Debug("AddWindows completed {{{0}}}", context);
            return new AddWindowsResponse();
        }

        // Maps the request's window state onto the open type used by the workspace manager; any
        // other value, including RunningOrSaved, throws ArgumentOutOfRangeException.
        private WindowOpenType Convert(WindowStateType windowType)
        {
            return windowType switch
            {
                WindowStateType.RunningAndSaved => WindowOpenType.RunningAndSaved,
                WindowStateType.OnlyRunning => WindowOpenType.Running,
                WindowStateType.OnlySaved => WindowOpenType.Saved,
                _ => throw new ArgumentOutOfRangeException(nameof(windowType), windowType, null)
            };
        }

        // Unlike the other methods this one logs nothing and returns the provider's response
        // unchanged.
        public async Task<PerWindowLayoutResponse> GetPerWindowLayout(PerWindowLayoutRequest request, MethodCallContext context)
        {
            return await _plexusPerWindowLayoutProvider.Value.GetLayout(request);
        }

        public async Task GetPerWindowLayoutStream(PerWindowLayoutRequest request, IWritableChannel<PerWindowLayoutResponse> responseStream, MethodCallContext context)
        {
            Log.Info("GetPerWindowLayoutStream() called {{{0}}}", context);
            // The provider's observable is written to the channel until the stream stops or the
            // call's cancellation token fires.
            await _plexusPerWindowLayoutProvider.Value.GetLayoutObservable(request).PipeAsync(responseStream, context.CancellationToken).ConfigureAwait(false);
            Log.Debug("GetPerWindowLayoutStream() completed {{{0}}}", context);
        }

        public async Task GetWindowEventsStream(Empty request, IWritableChannel<WindowEvent> responseStream, MethodCallContext context)
        {
            Log.Info("GetWindowEventsStream() called {{{0}}}", context);
            // Each stream unit becomes one WindowEvent: its ids go through ConvertToWindowId, so
            // empty ids yield a WindowId with no value set, and an event type without a mapping
            // throws and ends the stream with an error.
            await _windowEventsStreamProvider.Value.WindowEventStream
                .Select(unit => new WindowEvent { Ids = { unit.WindowIds.Select(ConvertToWindowId) }, EventType = Convert(unit.EventType) })
                .PipeAsync(responseStream, context.CancellationToken).ConfigureAwait(false);
            Log.Debug("GetWindowEventsStream() completed {{{0}}}", context);
        }

        // This method and the other synchronous commands below do not await the provider and
        // always return an already completed task; an exception from UiKey.Create or the provider
        // is thrown straight out of the method.
        public Task<Empty> BringWorkspaceToFront(WorkspaceId request, MethodCallContext context)
        {
            Log.Info("BringWorkspaceToFront({0}) called {{{1}}}", request.Value, context);
            _workspaceServiceProviderFactory().BringWorkspaceToFront(UiKey.Create(request.Value));
            Log.Debug("BringWorkspaceToFront({0}) completed {{{1}}}", request.Value, context);
            return Task.FromResult(new Empty());
        }

        public Task<Empty> SaveWorkspace(WorkspaceId request, MethodCallContext context)
        {
            Log.Info("SaveWorkspace({0}) called {{{1}}}", request.Value, context);
            _workspaceServiceProviderFactory().SaveWorkspace(UiKey.Create(request.Value));
            Log.Debug("SaveWorkspace({0}) completed {{{1}}}", request.Value, context);
            return Task.FromResult(new Empty());
        }

        public Task<Empty> ActivateWindow(WindowId request, MethodCallContext context)
        {
            Log.Info("ActivateWindow({0}) called {{{1}}}", request.Value, context);
            _workspaceServiceProviderFactory().ActivateWindow(UiKey.Create(request.Value));
            Log.Debug("ActivateWindow({0}) completed {{{1}}}", request.Value, context);
            return Task.FromResult(new Empty());
        }

        public Task<Empty> DeleteWindow(WindowId request, MethodCallContext context)
        {
            Log.Info("DeleteWindow({0}) called {{{1}}}", request.Value, context);
            // A blank id is answered with success and only a warning, and nothing is deleted;
            // ActivateWindow, PinWindow and UnpinWindow have no such guard and pass the id
            // straight to UiKey.Create.
            if (string.IsNullOrWhiteSpace(request.Value))
            {
                Log.Warn("Attempting to delete window with empty identifier");
                return Task.FromResult(new Empty());
            }

            _workspaceServiceProviderFactory().DeleteWindow(UiKey.Create(request.Value));
            Log.Debug("DeleteWindow({0}) completed {{{1}}}", request.Value, context);
            return Task.FromResult(new Empty());
        }

        public Task<Empty> CloseWindow(CloseWindowRequest request, MethodCallContext context)
        {
            Log.Info("CloseWindow(WindowId = {0}, force = {1}) called {{{2}}}", request.WindowId.Value, request.Force, context);
            // The same blank-id guard as DeleteWindow, applied to the id nested in the request;
            // the force flag is passed to the provider unchanged.
            if (string.IsNullOrWhiteSpace(request.WindowId.Value))
            {
                Log.Warn("Attempting to close window with empty identifier");
                return Task.FromResult(new Empty());
            }

            _workspaceServiceProviderFactory().CloseWindow(UiKey.Create(request.WindowId.Value), request.Force);
            Log.Debug("CloseWindow(WindowId = {0}, force = {1}) completed {{{2}}}", request.WindowId.Value, request.Force, context);
            return Task.FromResult(new Empty());
        }

        // Every exception is logged as a warning and swallowed, so the caller always gets Empty
        // and cannot tell whether the delete succeeded.
        public Task<Empty> ForceDeleteWindows(WindowIds request, MethodCallContext context)
        {
            try
            {
                Log.Info("ForceDeleteWindows() called {{{0}}}", context);
                // The ids are collected once so that the completion log lists every requested id
                // while only the non-blank ones reach the provider; for ["a", "", "b"] the log
                // shows "a, , b" and only a and b are deleted.
                var ids = request.Ids.Select(wid => wid.Value).ToArray();
                _workspaceServiceProviderFactory().ForceDeleteWindows(ids.Where(wid => !string.IsNullOrWhiteSpace(wid)).Select(UiKey.Create).ToArray());
                Log.Info("ForceDeleteWindows([{0}]) completed {{{1}}}", string.Join(", ", ids), context);
            }
            catch (Exception e)
            {
                Log.Warn("ForceDeleteWindows() failed with exception:", e);
            }

            return Task.FromResult(new Empty());
        }

        public async Task<WindowIds> SaveWindows(WindowIds request, MethodCallContext context)
        {
            // Unlike the single-window methods, unparseable ids are skipped here instead of
            // failing the whole call.
            var ids = request.Ids.Select(item => item.Value).ToArray();
            Log.Info("SaveWindows({0}) called {{{1}}}", string.Join(", ", ids), context);
            var uiKeys = ParseUiKeysSafe(ids);
            // The response holds the keys the provider reports as saved, which may differ from the
            // request; an empty key comes back as a WindowId with no value.
            var result = (await _workspaceServiceProviderFactory().SaveWindows(uiKeys)).ToArray();
            Log.Info("SaveWindows({0}) completed {{{1}}}", string.Join(", ", result), context);
            return new WindowIds { Ids = { result.Select(ConvertToWindowId) } };
        }

        // Keeps the input order and drops every id that UiKey.Create throws on, for any exception
        // type; for ["w1", "bad", "w2"] it returns keys for w1 and w2 and logs one warning naming
        // "bad".
        private UiKey[] ParseUiKeysSafe(string[] ids)
        {
            var uiKeys = new List<UiKey>();
            var incorrectIds = new List<string>();
            foreach (var id in ids)
            {
                try
                {
                    uiKeys.Add(UiKey.Create(id));
                }
                catch
                {
                    incorrectIds.Add(id);
                }
            }

            // The warning is written once per call and lists all rejected ids together, rather
            // than once per failure.
            if (incorrectIds.Any())
            {
                Log.Warn("Can't parse these ids so skip it: " + string.Join(",", incorrectIds));
            }

            return uiKeys.ToArray();
        }

        public Task<Empty> PinWindow(WindowId request, MethodCallContext context)
        {
            Log.Info("PinWindow({0}) called {{{1}}}", request.Value, context);
            _workspaceServiceProviderFactory().PinWindow(UiKey.Create(request.Value));
            Log.Debug("PinWindow({0}) completed {{{1}}}", request.Value, context);
            return Task.FromResult(new Empty());
        }

        public Task<Empty> UnpinWindow(WindowId request, MethodCallContext context)
        {
            Log.Info("UnpinWindow({0}) called {{{1}}}", request.Value, context);
            _workspaceServiceProviderFactory().UnpinWindow(UiKey.Create(request.Value));
            Log.Debug("UnpinWindow({0}) completed {{{1}}}", request.Value, context);
            return Task.FromResult(new Empty());
        }

        public Task<Empty> ChangeWindowPinnedOrder(ChangePinnedOrderRequest request, MethodCallContext context)
        {
            // Here WindowId is a plain string field passed straight to UiKey.Create, unlike
            // CloseWindowRequest, where it is a nested message; the new index is forwarded without
            // any range check.
            Log.Info("ChangeWindowPinnedOrder({0}, {1}) called {{{2}}}", request.WindowId, request.NewPinnedIndex, context);
            _workspaceServiceProviderFactory().ChangeWindowPinnedOrder(UiKey.Create(request.WindowId), request.NewPinnedIndex);
            Log.Debug("ChangeWindowPinnedOrder({0}, {1}) completed {{{2}}}", request.WindowId, request.NewPinnedIndex, context);
            return Task.FromResult(new Empty());
        }

        // Maps the domain status onto the generated enum; the domain Running value becomes
        // IsRunning, and any unmapped value throws.
        private Generated.BrariVan.WorkspaceStatus Convert(Applications.Contracts.AppLaunch.Magneto.Workspaces.WorkspaceStatus workspaceStatus)
        {
            return workspaceStatus switch
            {
                Applications.Contracts.AppLaunch.Magneto.Workspaces.WorkspaceStatus.NotFound => WorkspaceStatus.NotFound,
                Applications.Contracts.AppLaunch.Magneto.Workspaces.WorkspaceStatus.Running => WorkspaceStatus.IsRunning,
                Applications.Contracts.AppLaunch.Magneto.Workspaces.WorkspaceStatus.Unloaded => WorkspaceStatus.Unloaded,
                _ => throw new ArgumentOutOfRangeException(nameof(workspaceStatus), workspaceStatus, null),
            };
        }

        // Used by the status stream's Select; the window states are sent as a JSON string, as in
        // GetWorkspaceStatus.
        private WorkspaceStatusResponse Convert(Applications.Contracts.AppLaunch.Magneto.Workspaces.WorkspaceStatusResult state)
        {
            return new WorkspaceStatusResponse()
            {
                Status = Convert(state.Status),
                WorkspaceWindowStates = JsonConvert.SerializeObject(state.WorkspaceWindowStates)
            };
        }

        // The workspaces and the two area mappings are serialized to JSON separately, so a
        // receiver has to deserialize each field on its own.
        private DesktopLayoutResponse Convert(DesktopLayoutStreamUnit state)
        {
            var workspacesSerialized = JsonConvert.SerializeObject(state.Workspaces);
            var appKeyMappingSerialized = JsonConvert.SerializeObject(state.AreaToAppKeyMapping);
            var mappingToTagsSerialized = JsonConvert.SerializeObject(state.AreaToTagsKeyMapping);

            return new DesktopLayoutResponse
            {
                SerializedLayout = workspacesSerialized,
                SerializedAreaMapping = appKeyMappingSerialized,
                SerializedAreaToTagsMapping = mappingToTagsSerialized
            };
        }

        // Null, empty and whitespace-only ids produce a default WindowId whose value is left unset
        // instead of being copied.
        private static WindowId ConvertToWindowId(string windowId)
        {
            return !string.IsNullOrWhiteSpace(windowId) ? new WindowId { Value = windowId } : new WindowId();
        }

        // An empty UiKey produces a default WindowId; any other key is sent as its ToString text.
        private static WindowId ConvertToWindowId(UiKey uiKey)
        {
            return !uiKey.IsEmpty ? new WindowId { Value = uiKey.ToString() } : new WindowId();
        }

        // Maps the five domain window event types onto their generated counterparts by name; any
        // other value throws ArgumentOutOfRangeException.
        private static WindowEventType Convert(BrariVan.Toolbar.Foundation.Workspaces.WindowEventType eventType)
        {
            return eventType switch
            {
                BrariVan.Toolbar.Foundation.Workspaces.WindowEventType.Saved => WindowEventType.Saved,
                BrariVan.Toolbar.Foundation.Workspaces.WindowEventType.Closed => WindowEventType.Closed,
                BrariVan.Toolbar.Foundation.Workspaces.WindowEventType.Opened => WindowEventType.Opened,
                BrariVan.Toolbar.Foundation.Workspaces.WindowEventType.AddedToFavorites => WindowEventType.AddedToFavorites,
                BrariVan.Toolbar.Foundation.Workspaces.WindowEventType.RemovedFromFavorites => WindowEventType.RemovedFromFavorites,
                _ => throw new ArgumentOutOfRangeException(nameof(eventType), eventType, null)
            };
        }
    }
}
