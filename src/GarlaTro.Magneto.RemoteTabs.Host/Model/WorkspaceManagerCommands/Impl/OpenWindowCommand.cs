/*
 * Opens a workspace window from a WindowDto in three chained stages. First it creates the window
 * component and applies the title, the changed flag, the opened-on time and the pinned order. Next
 * it pushes a docking layout state and builds the tab strips through the tab-strips command. Last,
 * on the UI task factory, it sizes, positions and shows the window and its tabs. Each stage after
 * creation runs as a continuation on the background scheduler and reads or waits on the previous
 * task, so a fault in any stage faults the returned task. The window is held in the externally
 * managed windows repository from creation until it has been shown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Windows;
using GarlaTro.Core.Wcf;
using GarlaTro.Infrastructure.Contracts;
using Xceed.Wpf.AvalonDock.Docking.Contracts;
using WindowState = System.Windows.WindowState;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
	internal class OpenWindowCommand : IOpenWindowCommand
	{
		private static readonly Common.Logging.ILog Logger = Common.Logging.LogManager.GetLogger<OpenWindowCommand>();

		private readonly IOpenTabStripsCommand _openTabStripsCommand;
		private readonly IUiFactory<IUiComponent> _windowFactory;
        private readonly IExternallyManagedWindowsRepository _externallyManagedWindowsRepository;
        private readonly IWorkspaceManagerWindowPositionStrategy _workspaceManagerWindowPositionStrategy;
		private readonly IManagedComponentsBag _managedComponentsBag;
		private readonly TaskFactory _uiTaskFactory;
		private readonly TaskScheduler _backgroundTaskScheduler;
		
		public OpenWindowCommand(
            IOpenTabStripsCommand openTabStripsCommand, 
			IUiFactory<IUiComponent> windowFactory, 
            IExternallyManagedWindowsRepository externallyManagedWindowsRepository,
            IWorkspaceManagerWindowPositionStrategy workspaceManagerWindowPositionStrategy,
			IManagedComponentsBag managedComponentsBag,
			TaskFactory uiTaskFactory,
			TaskScheduler backgroundTaskScheduler)
		{
			_openTabStripsCommand = openTabStripsCommand;
			_windowFactory = windowFactory;
			_externallyManagedWindowsRepository = externallyManagedWindowsRepository;
			_workspaceManagerWindowPositionStrategy = workspaceManagerWindowPositionStrategy;
			_managedComponentsBag = managedComponentsBag;
			_uiTaskFactory = uiTaskFactory;
			_backgroundTaskScheduler = backgroundTaskScheduler;
		}

		/// <summary>
		/// Returns the window component, but only after it has been created, populated and shown;
		/// the nested ContinueWith/Unwrap pairs flatten Task&lt;Task&lt;T&gt;&gt; so the outer task
		/// tracks the final show step.
		/// </summary>
		public Task<IUiComponent> Execute(
			IWorkspaceManagerState state, 
			WindowDto windowDto, 
			bool useDefaultPositionStrategy, 
			bool stealFocus)
		{
			// The caller's dto is modified here: its unload timestamp is cleared before the window
			// is built.
			windowDto.UnloadedOnEpochTimestamp = null;
			
			// The id is registered before creation starts. The matching removal is hooked after
			// creation and uses ComponentKey, which CreateWindow sets to this same WindowId.
			_managedComponentsBag.AddComponent(windowDto.WindowId);

			return CreateWindow(state, windowDto)
				.ContinueWith(windowTask =>
				{
					var windowComponent = windowTask.Result;
					windowComponent.WhenDestroyed(() => _managedComponentsBag.RemoveComponent(windowComponent.ComponentKey));

					return PopulateWindow(state, windowComponent, windowDto)
						.ContinueWith(populateTask =>
						{
							// Wait rethrows a faulted populate stage, wrapped in an
							// AggregateException, so ShowWindow is never reached for a window
							// whose tab strips failed.
							populateTask.Wait();

							return ShowWindow(populateTask.Result, windowDto, useDefaultPositionStrategy, stealFocus)
								.ContinueWith(showTask =>
								{
									// Rethrows a failure from ShowWindow so the returned task
									// faults instead of yielding the component.
									showTask.Wait();
									return windowComponent;
								}, _backgroundTaskScheduler);
						}, _backgroundTaskScheduler)
						.Unwrap(_backgroundTaskScheduler);
				}, _backgroundTaskScheduler)
				.Unwrap(_backgroundTaskScheduler);
		}

		/// <summary>
		/// The factory builds the component keyed by WindowId. The continuation then hands it to
		/// the state for watching and requires four controllers; Guard rejects a component that
		/// lacks any of them.
		/// </summary>
		private Task<IUiComponent> CreateWindow(IWorkspaceManagerState state, WindowDto windowDto)
		{
			return _windowFactory.CreateAsync(new UiFactoryComponentContext
			{
				ComponentKey = windowDto.WindowId,
			})
			.ContinueWith(windowTask =>
			{
				var windowComponent = windowTask.Result;
				state.WatchWorkspaceWindow(windowComponent);

				Guard.IsTrue(windowComponent.TryGetController(out ITitleController titleController), "TitleController is not found");
				Guard.IsTrue(windowComponent.TryGetController(out ITitleOverrideController titleOverrideController), "TitleOverrideController is not found");
				Guard.IsTrue(windowComponent.TryGetController(out IWindow window), "Window is not found");
				Guard.IsTrue(windowComponent.TryGetController(out IMagnetoWindowComponentController magnetoWindowComponentController), "MagnetoWindowComponentController is not found");

				// An overridden title goes through the override controller; otherwise the plain
				// Title property is set, so only one of the two is ever written.
				if (windowDto.IsTitleOverriden)
				{
					titleOverrideController.SetTitleOverride(windowDto.Title);
				}
				else
				{
					titleController.Title = windowDto.Title;
				}

				// Only a true flag is pushed; a false IsChanged leaves the controller at whatever
				// it starts with.
				if (windowDto.IsChanged)
				{
					magnetoWindowComponentController.SetWindowChangedFlag(true, "Initialize IsChanged from WindowDto");
				}

				// A dto with no opened-on timestamp is stamped with the current Unix time, so a
				// newly opened window records now.
				magnetoWindowComponentController.SetOpenedOnTimestamp(windowDto.OpenedOnEpochTimestamp ?? DateTimeUnixTime.GetCurrentUnixTime());
				// A window that is not pinned passes a null order.
				magnetoWindowComponentController.SetPinnedOrder(windowDto.Pinned?.Order);
                // Added here and removed in ShowWindow once the window is visible; if showing
                // fails, the window stays in the repository.
                _externallyManagedWindowsRepository.Add(window);
				return windowComponent;
			}, _backgroundTaskScheduler);
		}

		/// <summary>
		/// The layout state must finish before the tab strips are built. layoutTask.Wait rethrows a
		/// layout failure, which skips CreateTabStrips and faults the returned task.
		/// </summary>
		private Task<WindowBuildContext> PopulateWindow(IWorkspaceManagerState state, IUiComponent windowComponent, WindowDto workspaceWindowDto)
		{
            Guard.IsTrue(
                windowComponent.TryGetController(out IWindow windowController), 
                "Window is not found");
            Guard.IsTrue(
                windowComponent
					.TryGetController(out IStateOriginator<DefaultMagnetoTabbedContainerViewModelStateV2> magnetoWindowStateAcceptor), 
                "IStateOriginator<DefaultMagnetoTabbedContainerViewModelState> is not found");

			// The array is materialized once and shared, both as the layout's source of area ids
			// and as the IList handed to the tab-strips command.
			var tabStrips = workspaceWindowDto.GetTabAreas().ToArray();

			return CreateWindowLayout(workspaceWindowDto, tabStrips, magnetoWindowStateAcceptor)
				.ContinueWith(layoutTask =>
				{
					layoutTask.Wait();

					return CreateTabStrips(state, windowComponent, tabStrips);
				}, _backgroundTaskScheduler)
				.Unwrap(_backgroundTaskScheduler);
		}

		private static Task CreateWindowLayout(
			WindowDto workspaceWindow, 
			System.Collections.Generic.IEnumerable<TabsAreaDto> tabStrips, 
			IStateOriginator<DefaultMagnetoTabbedContainerViewModelStateV2> magnetoWindowStateAcceptor)
		{
			// The docking state takes the PartsHolder plus a flat array of every tab's AreaId
			// across all strips in order; for example, strips of 2 and 3 tabs give five ids, the
			// first strip's two first.
			var magnetoWindowViewModelState = new DefaultMagnetoTabbedContainerViewModelStateV2(
				new DockingAreaStateV2(
                    workspaceWindow.PartsHolder,
                    tabStrips.SelectMany(ts => ts.Tabs).Select(t => t.AreaId).ToArray()
                )
            );

			return magnetoWindowStateAcceptor.SetStateAsync(magnetoWindowViewModelState);
		}

		private Task<WindowBuildContext> CreateTabStrips(IWorkspaceManagerState state, IUiComponent windowComponent, System.Collections.Generic.IList<TabsAreaDto> tabStrips)
		{
			return _openTabStripsCommand.Execute(state, windowComponent, tabStrips);
		}

		private Task ShowWindow(WindowBuildContext windowBuildContext, WindowDto windowDto, bool useDefaultPositionStrategy, bool stealFocus)
		{
			// All of this body runs through the UI task factory, because it sets window properties
			// and shows controls.
			return _uiTaskFactory.StartNew(() =>
			{
				try
				{
					Guard.IsTrue(windowBuildContext.WindowUiComponent.TryGetController(out IVisibilityController visibilityController), "Visibility controller is not found for window");
					Guard.IsTrue(windowBuildContext.WindowUiComponent.TryGetController(out ISizeComponentController sizeComponentController), "Size controller is not found for window");
					Guard.IsTrue(windowBuildContext.WindowUiComponent.TryGetController(out IWindowStrategyControllerPart windowStrategyController), "Window strategy controller is not found for window");
					Guard.IsTrue(windowBuildContext.WindowUiComponent.TryGetController(out IWindow window), "Window is not found");

					sizeComponentController.Width = windowDto.Size.Width;
					sizeComponentController.Height = windowDto.Size.Height;
					// A maximized window is always shown activated. Otherwise activation requires
					// both IsActive and stealFocus; for example, an active normal window opened
					// with stealFocus false is shown without activation.
					window.ShowActivated = windowDto.WindowState == WindowState.Maximized || (windowDto.IsActive && stealFocus);
					window.WindowState = windowDto.WindowState;
					window.IsTopmost = windowDto.IsTopmost;

					// When the default placement is not wanted, the window's own position strategy
					// is switched off so it does not override the position taken from the dto.
					if (!useDefaultPositionStrategy)
					{
						windowStrategyController.ShouldApplyPositionStrategy = false;
                        _workspaceManagerWindowPositionStrategy.SetWindowPosition(window, windowDto);
					}

                    // Tabs are made visible before the window itself. The stored active tab is
                    // activated only when focus may be stolen.
                    foreach (var tabStrip in windowBuildContext.TabsStrips)
					{
						foreach (var tab in tabStrip.Tabs)
						{
							tab.VisibilityController.Show();
						}

						if (tabStrip.ActiveTab != null && stealFocus)
						{
							tabStrip.ActiveTab.Activate();
						}
					}

				    // The window is shown last, after size, state, position and tabs are set, and
				    // only then leaves the externally managed repository.
				    visibilityController.Show();
                    _externallyManagedWindowsRepository.Remove(window);
				}
				catch (Exception e)
				{
					// Logs the window's title and id, then rethrows so the UI task, and with it
					// Execute's task, faults.
					Logger.ErrorFormat("Error on showing window: [{0} - {1}]", windowDto.Title, windowDto.WindowId);
					Logger.Error(e);
					throw;
				}
			});
		}
	}
}
