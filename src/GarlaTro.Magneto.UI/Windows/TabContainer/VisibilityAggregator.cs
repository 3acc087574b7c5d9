/*
 * Shows the container window only when at least one tab is visible and Show has been requested,
 * and hides it otherwise. The base class counts visible tabs through the observers created here
 * and calls OnTotalCountChanged. The window work runs on the UI thread through
 * ExecuteOnUiIfNotStaleAsync with a version, so a stale request does not run. IsVisibileChanging
 * is raised on the UI thread before Show or Hide. IsVisibleChanged is raised afterwards on the
 * background scheduler, and only if the visibility really changed.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using BrariVan.Shell.Core.Modularity.Controllers;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Utility;
using GarlaTro.UI.Windows;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
	#region Class: VisibilityAggregator

	internal class VisibilityAggregator : BaseCountAggregator<IMagnetoTabComponent, EventHandler<PropertyChangedEventArgs<bool>>>,
		ITabContainerVisibilityPart, IVisibilityComponentPart
	{
		private readonly TaskFactory _backgroundTaskFactory;
		/// <summary>
		/// Mirrors the window's IsVisible after the last applied change. It is written on the UI
		/// thread and read from other threads, hence volatile.
		/// </summary>
		private volatile bool _actualVisible;
		/// <summary>
		/// The requested state set by Show and Hide. It is combined with the tab count.
		/// </summary>
		private volatile bool _externalSetVisible;

		public VisibilityAggregator(IMagnetoWindowComponent containerComponent, TaskFactory backgroundTaskFactory, TaskFactory uiTaskFactory)
			: base(containerComponent, backgroundTaskFactory, uiTaskFactory)
		{
			_backgroundTaskFactory = backgroundTaskFactory;
		}

		public event EventHandler<PropertyChangedEventArgs<bool>> IsVisibileChanging;

		public event EventHandler<PropertyChangedEventArgs<bool>> IsVisibleChanged;

		public bool IsVisible
		{
			get { return _actualVisible; }
		}

		public override IComponentPropertyObserver CreateObserverForComponent(IMagnetoTabComponent component)
		{
			// Tracks each tab's IsVisibleChanged event and IsVisible value, so the base count
			// follows how many tabs are visible.
			return new ComponentPropertyObserver(
				this,
				component,
				(c, h) => ((IVisibilityComponentPart)c).IsVisibleChanged += h,
				(c, h) => ((IVisibilityComponentPart)c).IsVisibleChanged -= h,
				c => ((IVisibilityComponentPart)c).IsVisible,
				true,
				h => (s, e) => h(s, e));
		}

		public bool Show()
		{
			_externalSetVisible = true;
			// Starts a recalculation through the base class and blocks until it completes, so the
			// returned value reflects the applied change.
			OnCountChanged(0).Wait();
			return _actualVisible;
		}

		public bool Hide()
		{
			_externalSetVisible = false;
			OnCountChanged(0).Wait();
			return _actualVisible;
		}

		protected override Task OnTotalCountChanged(int totalVisibleCount, int version)
		{
			bool beforeChangeValue = _actualVisible;
			// For example, two visible tabs after a Hide call give false, so the window is hidden.
			bool shouldBeVisible = totalVisibleCount > 0 && _externalSetVisible;
			if (beforeChangeValue == shouldBeVisible)
			{
				return ThreadingExtensions.TrueTask;
			}

			bool afterChangeValue = beforeChangeValue;
			Task<bool> changeTask = shouldBeVisible
				? ContainerComponentContext.ExecuteOnUiIfNotStaleAsync(c =>
				{
					this.RaiseEvent(IsVisibileChanging, new PropertyChangedEventArgs<bool>(false, true));
					var window = (IWindow)c.Window;
					bool showActivated = window.ShowActivated;
					// Activates the window on show only when it is maximized. The original setting
					// is put back right after Show.
					window.ShowActivated = window.WindowState == WindowState.Maximized;
					c.Window.Show();
					window.ShowActivated = showActivated;
					// Reads the visibility back from the window, because Show may not leave it
					// visible.
					afterChangeValue = c.Window.IsVisible;
					_actualVisible = afterChangeValue;
				}, version)
				: ContainerComponentContext.ExecuteOnUiIfNotStaleAsync(c =>
				{
					this.RaiseEvent(IsVisibileChanging, new PropertyChangedEventArgs<bool>(true, false));
					c.Window.Hide();
					afterChangeValue = c.Window.IsVisible;
					_actualVisible = afterChangeValue;
				}, version);

			return changeTask.ContinueWith(t =>
			{
				// Raised only when the UI action reports true and the actual value differs from
				// the value before.
				if (t.Result && beforeChangeValue != afterChangeValue)
				{
					this.RaiseEvent(IsVisibleChanged, new PropertyChangedEventArgs<bool>(beforeChangeValue, afterChangeValue));
				}
			}, _backgroundTaskFactory.Scheduler);
		}
	}

	#endregion
}
