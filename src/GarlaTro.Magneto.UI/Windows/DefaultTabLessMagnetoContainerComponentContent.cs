/*
 * Content for a container without tabs, acting as its own region observer. When a component with a
 * content part is initialized, that part becomes Content, assigned through the UI task factory.
 * Unless the remote dock manager flag is set, it also subscribes to the component's selection and
 * activation changes, so that when the component becomes selected or active the enclosing window
 * component is activated. The state is empty: GetStateAsync returns a new empty state and
 * SetStateAsync ignores its input.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Utility;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.UI.Windows
{
	internal sealed class DefaultTabLessMagnetoContainerComponentContent : IStateOriginator<DefaultMagnetoTabLessContainerViewModelState>, IContainerRegionObserver, IFactory<Task<IContainerRegionObserver>>, INotifyPropertyChanged
	{
		private readonly IUiRepository _uiRepository;
		private readonly TaskFactory _uiTaskFactory;
		private readonly bool _remoteDockManagerEnabled;
		/// <summary>
		/// Holds the subscription for the most recently initialized content component; each later
		/// one replaces it in this field.
		/// </summary>
		private DefaultTabLessMagnetoContainerComponentContent.WindowActivitySubscription _windowActivitySubscription;
		private object _content;

		private static readonly string ContentPropertyName;

		public event PropertyChangedEventHandler PropertyChanged;

		public object Content
		{
			get
			{
				return _content;
			}
			private set
			{
				// Compares by reference, so setting the same part again raises no event.
				if (_content != value)
				{
					_content = value;
					this.RaiseEvent(PropertyChanged, new PropertyChangedEventArgs(ContentPropertyName));
				}
			}
		}

		public DefaultTabLessMagnetoContainerComponentContent(IUiRepository uiRepository, TaskFactory uiTaskFactory, bool remoteDockManagerEnabled)
		{
			Guard.ArgumentIsNotNull<IUiRepository>(uiRepository, "uiRepository", null);
			Guard.ArgumentIsNotNull<TaskFactory>(uiTaskFactory, "uiTaskFactory", null);
			_uiRepository = uiRepository;
			_uiTaskFactory = uiTaskFactory;
			_remoteDockManagerEnabled = remoteDockManagerEnabled;
		}

		public Task<DefaultMagnetoTabLessContainerViewModelState> GetStateAsync()
		{
			return ThreadingExtensions.FromValue<DefaultMagnetoTabLessContainerViewModelState>(new DefaultMagnetoTabLessContainerViewModelState());
		}

		public Task SetStateAsync(DefaultMagnetoTabLessContainerViewModelState state)
		{
			// The state holds nothing, so there is nothing to apply.
			return ThreadingExtensions.TrueTask;
		}

		public Task<IContainerRegionObserver> Create()
		{
			return ThreadingExtensions.FromValue<IContainerRegionObserver>(this);
		}

		public Task OnComponentAdded(IUiComponent uiComponent)
		{
			return ThreadingExtensions.TrueTask;
		}

		public Task OnComponentInitialized(IUiComponent uiComponent)
		{
			IContentComponentPart uiContentComponentPart;
			// Components without a content part leave Content unchanged and return a finished
			// task.
			if (uiComponent.TryGetController<IContentComponentPart>(out uiContentComponentPart))
			{
				if (!_remoteDockManagerEnabled)
				{
					// The subscription is made at once on the calling thread, before the UI task
					// sets Content.
					_windowActivitySubscription = new DefaultTabLessMagnetoContainerComponentContent.WindowActivitySubscription(_uiRepository, uiComponent);
				}
				// The returned task completes only after Content has been set on the UI thread.
				return _uiTaskFactory.StartNew(delegate
				{
					Content = uiContentComponentPart;
				});
			}
			return ThreadingExtensions.TrueTask;
		}

		public Task OnComponentRemoved(IUiComponent uiComponent)
		{
			return ThreadingExtensions.TrueTask;
		}

		static DefaultTabLessMagnetoContainerComponentContent()
		{
			DefaultTabLessMagnetoContainerComponentContent.ContentPropertyName = ExpressionExtensions.GetParameterName<DefaultTabLessMagnetoContainerComponentContent, object>(x => x.Content);
		}

		/// <summary>
		/// Wires handlers in its constructor; a component lacking either controller simply has that
		/// event left unsubscribed.
		/// </summary>
		private class WindowActivitySubscription
		{
			private readonly IUiRepository _uiRepository;
			private readonly IUiComponent _uiComponent;

			public WindowActivitySubscription(IUiRepository uiRepository, IUiComponent uiComponent)
			{
				_uiRepository = uiRepository;
				_uiComponent = uiComponent;
				BrariVan.Shell.Contracts.Modularity.Controllers.ISelectionController selectionController;
				if (uiComponent.TryGetController<BrariVan.Shell.Contracts.Modularity.Controllers.ISelectionController>(out selectionController))
				{
					selectionController.IsSelectedChanged += OnComponentIsSelectedChanged;
				}
				BrariVan.Shell.Contracts.Modularity.Controllers.IActivationController activationController;
				if (uiComponent.TryGetController<BrariVan.Shell.Contracts.Modularity.Controllers.IActivationController>(out activationController))
				{
					activationController.IsActiveChanged += OnComponentIsActiveChanged;
				}
			}

			private void OnComponentIsActiveChanged(object sender, PropertyChangedEventArgs<bool> e)
			{
				ActivateWindow(e.NewValue);
			}

			private void OnComponentIsSelectedChanged(object sender, PropertyChangedEventArgs<bool> e)
			{
				ActivateWindow(e.NewValue);
			}

			private void ActivateWindow(bool isWindowActivated)
			{
				// Only changes to true act; becoming deselected or inactive does nothing.
				if (isWindowActivated)
				{
					IMagnetoWindowComponent windowComponent;
					// Finds the window component in the tree from the component's key, and does
					// nothing if none is found or it is already active.
					if (_uiRepository.TryResolveControllerInTree<IMagnetoWindowComponent>(_uiComponent.ComponentKey, out windowComponent) && !windowComponent.IsActive)
					{
						windowComponent.Activate();
					}
				}
			}
		}
	}
}
