/*
 * Wraps the tab container's visibility part and forwards Show, Hide, IsVisible and
 * IsVisibleChanged to it. It also hooks the Changing event to apply the window strategy on a
 * hide-to-show transition. That step is gated by a latch. The strategy needs the region owner
 * resolved from the repository, and it is skipped when no owner is found.
 */
using System;

using BrariVan.Common;
using BrariVan.Common.Threading;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Utility;
using GarlaTro.UI.Windows;
using GarlaTro.UI.Windows.Strategies;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
	#region Class: VisibilityComponentPartWindowStrategyDecorator

	internal sealed class VisibilityComponentPartWindowStrategyDecorator : IVisibilityComponentPart
	{
		private readonly IUiRepository _uiRepository;
		private readonly IMagnetoWindowComponent _uiComponent;
		private readonly IWindowStrategy _windowStrategy;
		private readonly ITabContainerVisibilityPart _target;
		private readonly Latch _showLatch = new Latch();

		public VisibilityComponentPartWindowStrategyDecorator(IUiRepository uiRepository, IMagnetoWindowComponent uiComponent,
			IWindowStrategy windowStrategy, ITabContainerVisibilityPart target)
		{
			_uiRepository = uiRepository;
			_uiComponent = uiComponent;
			_windowStrategy = windowStrategy;
			_target = target;
			// Both handlers are attached here, so forwarding works from construction onward.
			_target.IsVisibleChanged += OnTargetIsVisibleChanged;
			_target.IsVisibileChanging += OnTargetIsVisibleChanging;
		}

		public event EventHandler<PropertyChangedEventArgs<bool>> IsVisibleChanged;

		public bool IsVisible
		{
			get { return _target.IsVisible; }
		}

		public bool Show()
		{
			return _target.Show();
		}

		public bool Hide()
		{
			return _target.Hide();
		}

		/// <summary>
		/// VisibilityAggregator raises this on the UI thread just before Window.Show, so the
		/// strategy can act on the window before it appears.
		/// </summary>
		private void OnTargetIsVisibleChanging(object sender, PropertyChangedEventArgs<bool> e)
		{
			// Only show transitions are considered, and only when the latch's TryEnter succeeds.
			if (e.NewValue && _showLatch.TryEnter())
			{
				ApplyWindowStrategy();
			}
		}

		private void OnTargetIsVisibleChanged(object sender, PropertyChangedEventArgs<bool> e)
		{
			this.RaiseEvent(IsVisibleChanged, e);
		}

		private void ApplyWindowStrategy()
		{
			var window = _uiComponent.Window;
			IWindowStrategyControllerPart strategyControllerPart = _uiComponent.WindowStrategyControllerPart;
			IUiComponent regionOwner;
			// Tries the metadata region key first, then the component's own RegionKey. If neither
			// resolves, no strategy is applied.
			if (!_uiRepository.TryResolveController(_uiComponent.Metadata.RegionKey, out regionOwner)
				&& !_uiRepository.TryResolveController(_uiComponent.RegionKey, out regionOwner))
			{
				return;
			}

			IWindow ownerWindow;
			// The result is ignored. ownerWindow is passed on as the lookup left it.
			_uiRepository.TryResolveControllerInTree(regionOwner.ComponentKey, out ownerWindow);
			var context = new WindowStrategyContext(_uiComponent, regionOwner, window, _uiRepository,
				ownerWindow, strategyControllerPart, _uiComponent.Window.ShouldSkipSplashOnRestore);
			_windowStrategy.Apply(context);
		}
	}

	#endregion
}
