// The workspace manager's commands (010) beside rename window (RenameWindowCommandTests).
// Under Mono only part of them runs: the workspace context holds the saved windows (WindowDto,
// with WPF's WindowState), the client service's WCF contract names WindowState, and the close
// flyout's view model and the areas' close results carry WPF shapes and images, none of which
// Mono can load. So the workspace manager can't be built here and the commands run from their
// own classes, up to the first of those types: the guards that hold them while the workspace
// unloads. The layout and window title rules the save, save-as, rename, remove and close paths
// rest on run through the registries the host hands them (022's MagnetoUiMetadataProvider).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Tests.GarlaTro;
using GarlaTro.Contracts.Logging;
using GarlaTro.Core;
using GarlaTro.Core.InstanceContexts;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl;
using GarlaTro.Magneto.UI;
using GarlaTro.Magneto.UI.TitleRegistry;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.RegionAdapters;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    public class WorkspaceCommandsTests
    {
        /// <summary>Records every call; the paths tested here make none.</summary>
        private sealed class Untouched<T> : RealProxy where T : class
        {
            public readonly List<string> Calls = new List<string>();

            public Untouched() : base(typeof(T)) { }

            public T Instance => (T)GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                lock (Calls) Calls.Add(call.MethodName);
                return new ReturnMessage(new InvalidOperationException("unexpected call " + call.MethodName), call);
            }
        }

        /// <summary>
        /// The workspace manager's state while a close of the whole workspace runs: the unloading
        /// operation is registered, so a second registration gets it back; with none registered, a
        /// registration creates it and unregistering drops it (as WorkspaceManager does).
        /// </summary>
        private sealed class UnloadingWorkspace : IWorkspaceManagerState
        {
            public UnloadingWorkspaceOperation Unloading = new UnloadingWorkspaceOperation();
            public readonly List<string> Calls = new List<string>();

            public Task GetWorkspaceUnloadingTask() => Unloading?.Unloaded;
            public Task TryRegisterUnloadingWorkspace(out bool operationCreated)
            {
                operationCreated = Unloading == null;
                Unloading = Unloading ?? new UnloadingWorkspaceOperation();
                return Unloading.Unloaded;
            }
            public object GetWorkspaceContextSyncRoot() => this;

            private T Called<T>(string name) { Calls.Add(name); return default(T); }
            public Task<WindowReadyDto[]> OpenWindowsInternal(OpenWindowsRequest request) => Called<Task<WindowReadyDto[]>>(nameof(OpenWindowsInternal));
            public Task<WindowReadyDto> OpenNewWindow(WindowDto windowDto) => Called<Task<WindowReadyDto>>(nameof(OpenNewWindow));
            public WorkspaceContext GetActiveWorkspaceContext() => Called<WorkspaceContext>(nameof(GetActiveWorkspaceContext));
            public WorkspaceContext GetTabWorkspaceContext(UiKey tabId) => Called<WorkspaceContext>(nameof(GetTabWorkspaceContext));
            public WorkspaceContext GetWindowWorkspace(UiKey windowId) => Called<WorkspaceContext>(nameof(GetWindowWorkspace));
            public Task WrapInWorkspaceActionsAwareScope(Task task, string actionDescription) => Called<Task>(nameof(WrapInWorkspaceActionsAwareScope));
            public void WatchWorkspaceWindow(IUiComponent windowComponent) => Calls.Add(nameof(WatchWorkspaceWindow));
            public void WatchTabMovingBetweenWindows(UiKey tabAreaId) => Calls.Add(nameof(WatchTabMovingBetweenWindows));
            public void ForceWindowClose(UiKey windowId) => Calls.Add(nameof(ForceWindowClose));
            public void UnRegisterUnloadingWorkspace() { Calls.Add(nameof(UnRegisterUnloadingWorkspace)); Unloading.Finish(); Unloading = null; }
            public void RegisterWindowsToBeUnloaded(IEnumerable<UiKey> snapshot) => Calls.Add(nameof(RegisterWindowsToBeUnloaded));
            public void UnregisterWindowsToBeUnloaded(IEnumerable<UiKey> snapshot) => Calls.Add(nameof(UnregisterWindowsToBeUnloaded));
            public void StartListenTabTitleChangedEvent(IUiComponent tabComponent) => Calls.Add(nameof(StartListenTabTitleChangedEvent));
            public void UnregisterWindowToBeUnloaded(UiKey windowId) => Calls.Add(nameof(UnregisterWindowToBeUnloaded));
            public void RegisterWindowToBeUnloaded(UiKey windowId) => Calls.Add(nameof(RegisterWindowToBeUnloaded));
            public void SetCurrentLayout(UiKey newId, string newLayoutName) => Calls.Add(nameof(SetCurrentLayout));
            public void UpdateLayouts(IDictionary<UiKey, string> dictionary) => Calls.Add(nameof(UpdateLayouts));
        }

        /// <summary>Every layout collection fails, as when a window's content does not answer.</summary>
        private sealed class FailingLayouts : IWorkspaceLayoutProvider
        {
            private static Task<T> Fail<T>() => Task.FromException<T>(new TimeoutException("layout not collected"));
            public Task<WindowLayoutData> CollectWindowById(UiKey windowId, bool collectInnerLayout = true) => Fail<WindowLayoutData>();
            public Task<WindowLayoutData[]> CollectWindows(bool collectInnerLayouts = true) => Fail<WindowLayoutData[]>();
            public Task<WindowLayoutData[]> CollectWindows(HashSet<UiKey> workspaceWindowKeys, bool collectInnerLayouts = true) => Fail<WindowLayoutData[]>();
            public Task<WindowLayoutData[]> CollectWindows(Func<UiKey, bool> windowFilter, bool collectInnerLayouts = true) => Fail<WindowLayoutData[]>();
        }

        private static WindowsTitleRegistry WindowTitles()
        {
            var registry = new WindowsTitleRegistry();
            registry.EnableRegistry();
            return registry;
        }

        [Fact]
        public void WhileTheWorkspaceUnloadsSavingAndClosingWaitForItAndTouchNoWindow()
        {
            var state = new UnloadingWorkspace();
            var repository = new Untouched<IUiRepository>();
            var layouts = new Untouched<IWorkspaceLayoutProvider>();
            var logging = new Untouched<ILogContextProvider>();
            var ui = new TaskFactory(TaskScheduler.Default);
            UiKey window = UiKey.Create(), other = UiKey.Create();
            var titles = WindowTitles();
            titles.CoerceAndSetRunning(window, "Trading");

            // No client service or remote views controller: these paths reach neither.
            var close = new CloseWorkspaceCommand(null, logging.Instance, TaskScheduler.Default, ui).Execute(state);
            var save = new SaveCommand(layouts.Instance, null, TaskScheduler.Default, repository.Instance, titles).Execute(state);
            var saveAndClose = new SaveAndCloseWindowCommand(null, layouts.Instance, TaskScheduler.Default, ui, repository.Instance, titles, logging.Instance).Execute(state, window);
            var discard = new DiscardAndCloseWindowCommand(null, ui, TaskScheduler.Default, repository.Instance, titles, logging.Instance).Execute(state, window);

            Assert.Same(state.Unloading.Unloaded, close);
            Assert.Same(state.Unloading.Unloaded, save);
            Assert.True(saveAndClose.IsCompleted && !saveAndClose.IsFaulted);
            Assert.True(discard.IsCompleted && !discard.IsFaulted);
            Assert.Empty(state.Calls);
            Assert.Empty(repository.Calls);
            Assert.Empty(layouts.Calls);
            Assert.Empty(logging.Calls);
            Assert.False(titles.IsValid(other, "Trading"));
        }

        [Fact]
        public void ClosingAllWindowsLeavesOutOfTheChangeCheckAWindowClosedSinceTheSnapshot()
        {
            // The repository no longer holds the closed window. Execute reads the workspace context
            // first, which Mono can't load, so the change check runs alone.
            var repository = new UiRepository(new ApplicationStartTests.RecordingStrategy(), new IComponentRegionAdapter[0],
                NullPrerequisiteRepository.Default, null, InstanceContextFactory.Default, TaskScheduler.Default, new TaskFactory(TaskScheduler.Default));
            var command = new CloseAllWindowsCommand(TaskScheduler.Default, repository, new TaskFactory(TaskScheduler.Default), null, null, null, null, null, null, null, null);

            var changed = (Dictionary<UiKey, bool>)typeof(CloseAllWindowsCommand)
                .GetMethod("GetWindowsChangedState", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(command, new object[] { new[] { UiKey.Create("closed window") } });

            Assert.Empty(changed);
        }

        [Fact]
        public void AnExitWhoseLayoutCollectionFailsLeavesTheWorkspaceNoLongerUnloading()
        {
            var state = new UnloadingWorkspace { Unloading = null };
            var exit = new ExitCommand(new FailingLayouts(), null, new TaskFactory(TaskScheduler.Default), TaskScheduler.Default, WindowTitles());

            // The public Execute takes its windows from the workspace context, which Mono can't load.
            var failed = (Task)typeof(ExitCommand).GetMethod("Execute", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(exit, new object[] { state, true, new HashSet<UiKey> { UiKey.Create() }, null, null, DontAskExitChoice.None });

            Assert.Throws<AggregateException>(() => failed.Wait(TimeSpan.FromSeconds(10)));
            Assert.Null(state.GetWorkspaceUnloadingTask());
        }

        [Fact]
        public void SavingMovesAWindowsHeldTitleToItsRunningOne()
        {
            var titles = WindowTitles();
            UiKey window = UiKey.Create(), other = UiKey.Create();
            titles.CoerceAndSetRunning(window, "Trading");
            titles.Save(window);

            // Renamed after the save: the saved title stays the window's until the next save.
            Assert.True(titles.TrySetRunning(window, "Desk"));
            Assert.False(titles.IsValid(other, "Trading"));
            Assert.True(titles.IsValid(window, "Trading"));

            titles.Save(window);

            Assert.True(titles.IsValid(other, "Trading"));
            Assert.False(titles.IsValid(other, "desk"));
        }

        [Fact]
        public void AWindowSavedAndClosedKeepsItsTitleForItsReopeningWhileADiscardedOneFreesIt()
        {
            var titles = WindowTitles();
            UiKey saved = UiKey.Create(), discarded = UiKey.Create(), other = UiKey.Create();
            titles.CoerceAndSetRunning(saved, "Trading");
            titles.CoerceAndSetRunning(discarded, "News");

            // SaveAndCloseWindowCommand saves the title, then drops the running one;
            // DiscardAndCloseWindowCommand drops the running one only.
            titles.Save(saved);
            titles.DeleteRunning(saved);
            titles.DeleteRunning(discarded);

            Assert.False(titles.TrySetRunning(other, "trading"));
            Assert.Equal("Trading (2)", titles.GetUniqueName(other, "Trading"));
            Assert.True(titles.TrySetRunning(saved, "Trading"));
            Assert.True(titles.TrySetRunning(other, "News"));
        }

        [Fact]
        public void ARenamedLayoutKeepsItsOwnNameValidFreesTheOldOneAndARemovedLayoutFreesItsName()
        {
            var names = new LayoutsTitleRegistry();
            UiKey trading = UiKey.Create(), desk = UiKey.Create(), other = UiKey.Create();
            Assert.True(names.TrySetName(trading, "Trading"));
            Assert.True(names.TrySetName(desk, "Desk"));
            Assert.False(names.TrySetName(other, "desk "));

            // RenameLayoutCommand validates the typed name with the layout's own id.
            Assert.True(names.IsValid(trading, "TRADING"));
            Assert.False(names.IsValid(trading, "desk"));
            Assert.False(names.IsValid(trading, "  "));

            Assert.Equal("Quotes", names.CoerceAndSetTitle(trading, "Quotes"));
            Assert.True(names.IsValid(other, "Trading"));
            Assert.Equal("quotes (2)", names.CoerceAndSetTitle(other, "quotes"));

            // RemoveLayoutWithConfirmationCommand deletes the name on Delete.
            names.Delete(desk);
            Assert.True(names.TrySetName(other, "Desk"));
        }

        [Fact]
        public void SaveAsAndANewLayoutAreOfferedNumberedNamesNoLayoutHolds()
        {
            var names = new LayoutsTitleRegistry();
            UiKey trading = UiKey.Create(), copy = UiKey.Create();
            names.TrySetName(trading, "Trading");

            // SaveAsLayoutCommand validates and suggests with a fresh key, so the current name is taken.
            UiKey fresh = UiKey.Create(Guid.NewGuid());
            Assert.False(names.IsValid(fresh, "Trading"));
            Assert.Equal("Trading (2)", names.GetUniqueName(fresh, "Trading"));
            names.TrySetName(copy, "Trading (2)");
            Assert.Equal("Trading (3)", names.GetUniqueName(UiKey.Create(Guid.NewGuid()), "Trading"));

            // A switch to a new layout asks for a generated name.
            Assert.Equal("New Layout", names.GenerateNewTitle());
            names.TrySetName(UiKey.Create(), names.GenerateNewTitle());
            Assert.Equal("New Layout (2)", names.GenerateNewTitle());
        }

        [Fact]
        public void LayoutActionsAskedForWhileTheWorkspaceManagerHoldsThemAreRefusedAndARefusedRemovalCompletesAtOnce()
        {
            // The windows' menus reach the commands through this bridge; WorkspaceManager turns its
            // actions off while a command runs (WrapInWorkspaceActionsAwareScope).
            var bridge = new LayoutServiceBridge(new Untouched<IUiRepository>().Instance);
            ILayoutService menu = bridge;
            var requests = new List<string>();
            bridge.SaveWorkspaceRequest += () => requests.Add("save");
            bridge.SaveWindowRequest += id => requests.Add("save window");
            bridge.RemoveWindowRequest += args => requests.Add("remove window");
            bridge.RemoveLayoutRequest += args => { requests.Add("remove layout from " + args.ActiveWindowId); args.CompleteOperation(); };
            UiKey window = UiKey.Create("window"), layout = UiKey.Create("layout");

            var refused = menu.RemoveWindow(window);
            menu.SaveWorkspace();
            menu.SaveWindow(window);
            Assert.True(refused.IsCompleted);
            Assert.Empty(requests);

            bridge.SetLayoutActionsEnabled(true);
            menu.SaveWorkspace();
            Assert.False(menu.RemoveWindow(window).IsCompleted);

            // A layout removal asks the user first, so it is not held.
            bridge.SetLayoutActionsEnabled(false);
            Assert.True(menu.RemoveLayout(layout, window).IsCompleted);
            Assert.Equal(new[] { "save", "remove window", "remove layout from " + window }, requests);
        }
    }
}
