/*
 * Builds the view model for a tabbed container around a docking area controller that is created
 * asynchronously. The constructor starts creating that controller on the UI scheduler and hangs
 * two continuations on the one controller task. The first, on the background scheduler, exposes
 * the controller as the region observer. The second, on the UI task factory, copies the
 * controller's tab region pane view model into a property that raises PropertyChanged. Getting and
 * setting state also wait on that same task and run on the background scheduler.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Utility;
using Xceed.Wpf.AvalonDock.Docking.Contracts;

namespace GarlaTro.Magneto.UI.Windows
{
	internal sealed class DefaultMagnetoContainerComponentTabbedContentViewModel : IFactory<Task<IContainerRegionObserver>>, IStateOriginator<DefaultMagnetoTabbedContainerViewModelStateV2>, IDockingAreaControllerProvider, INotifyPropertyChanged
	{
		private readonly TaskFactory _backgroundTaskFactory;
		private readonly Task<IContainerRegionObserver> _containerRegionObserverTask;
		private readonly Task<IDockingAreaController> _controllerTask;
		private ITabRegionPaneViewModel _model;
		/// <summary>
		/// Set once in the static constructor and used as the PropertyChanged argument for
		/// TabRegionPaneViewModel.
		/// </summary>
		private static readonly string TabRegionPaneViewModelPropertyName;

		public DefaultMagnetoContainerComponentTabbedContentViewModel(BrariVan.Shell.Contracts.Modularity.Controllers.IViewController containerRegionController, IDropTargetAreaElementRepository dropTargetAreaElementRepository, TaskFactory backgroundTaskFactory, TaskFactory uiTaskFactory)
		{
			Guard.ArgumentIsNotNull<BrariVan.Shell.Contracts.Modularity.Controllers.IViewController>(containerRegionController, "containerRegionController", null);
			Guard.ArgumentIsNotNull<IDropTargetAreaElementRepository>(dropTargetAreaElementRepository, "dropTargetAreaElementRepository", null);
			Guard.ArgumentIsNotNull<TaskFactory>(backgroundTaskFactory, "backgroundTaskFactory", null);
			Guard.ArgumentIsNotNull<TaskFactory>(uiTaskFactory, "uiTaskFactory", null);
			_backgroundTaskFactory = backgroundTaskFactory;
			// The controller is created against the UI scheduler, and every other member of this
			// class waits on this single task.
			_controllerTask = dropTargetAreaElementRepository.CreateDropAreaController(containerRegionController, uiTaskFactory.Scheduler);
			// The controller itself is returned as the observer, so Create hands out the same
			// object as ControllerPromise once both complete.
			_containerRegionObserverTask = _controllerTask.ContinueSynchronouslyWith<IDockingAreaController, IContainerRegionObserver>((Task<IDockingAreaController> x) => x.Result, backgroundTaskFactory.Scheduler);
			// Runs through the UI task factory, so the pane view model is assigned, and
			// PropertyChanged raised, on the UI thread.
			_controllerTask.ContinueWith<IDockingAreaController, ITabRegionPaneViewModel>((Task<IDockingAreaController> task) => TabRegionPaneViewModel = task.Result.TabRegionPaneViewModel, uiTaskFactory);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public ITabRegionPaneViewModel TabRegionPaneViewModel
		{
			get
			{
				return _model;
			}
			private set
			{
				// Compares by reference, so assigning the same instance again raises no event.
				if (_model != value)
				{
					_model = value;
					this.RaiseEvent(PropertyChanged, new PropertyChangedEventArgs(TabRegionPaneViewModelPropertyName));
				}
			}
		}

		public Task<IContainerRegionObserver> Create()
		{
			return _containerRegionObserverTask;
		}

		public Task<DefaultMagnetoTabbedContainerViewModelStateV2> GetStateAsync()
		{
			// The chain asks the controller for its state, unwraps the nested task so the result
			// waits for the controller's own work, then wraps the DockingAreaStateV2 in the view
			// model state type.
			return _controllerTask.ContinueSynchronouslyWith((Task<IDockingAreaController> controllerTask) => controllerTask.Result.GetStateAsync(), _backgroundTaskFactory.Scheduler).Unwrap(_backgroundTaskFactory.Scheduler).ContinueSynchronouslyWith((Task<DockingAreaStateV2> tabsStateTask) => new DefaultMagnetoTabbedContainerViewModelStateV2(tabsStateTask.Result), _backgroundTaskFactory.Scheduler);
		}

		public Task SetStateAsync(DefaultMagnetoTabbedContainerViewModelStateV2 state)
		{
			// Unwrap makes the returned task finish when the controller's SetStateAsync finishes,
			// not merely when it has been started.
			return _controllerTask.ContinueSynchronouslyWith<IDockingAreaController, Task>((Task<IDockingAreaController> controllerTask) => controllerTask.Result.SetStateAsync(state.DockingAreaState), _backgroundTaskFactory.Scheduler).Unwrap(_backgroundTaskFactory.Scheduler);
		}

		public Task<IDockingAreaController> ControllerPromise
		{
			get
			{
				return _controllerTask;
			}
		}

		static DefaultMagnetoContainerComponentTabbedContentViewModel()
		{
			// The name is taken from the property expression, so the event argument follows the
			// property if it is renamed.
			DefaultMagnetoContainerComponentTabbedContentViewModel.TabRegionPaneViewModelPropertyName = ExpressionExtensions.GetParameterName<DefaultMagnetoContainerComponentTabbedContentViewModel, ITabRegionPaneViewModel>((DefaultMagnetoContainerComponentTabbedContentViewModel o) => o.TabRegionPaneViewModel);
		}
	}
}
