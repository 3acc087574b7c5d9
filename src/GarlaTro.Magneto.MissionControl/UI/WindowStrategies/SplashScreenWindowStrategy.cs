/*
 * Builds splash screen requests for entry points being launched, sized and placed from view
 * metadata and a position strategy, and reports window moves and closes back to that strategy. For
 * a fresh launch, the strategy picks the position, using the entry point instance as window key
 * and the application entry point as family key. A restored layout keeps its size and window state
 * and only has its position corrected. Both paths meet in a private overload that waits for
 * application info and assembles the request on the UI task factory's scheduler.
 */
using BrariVan.Common;
using BrariVan.Controls;
using BrariVan.Shell.Contracts.Modularity;
using System.Windows.Media;
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.Magneto.Contracts;
using DesktopShell = GarlaTro.Magneto.MissionControl.Contracts;
using System.Windows;
using UIExtension = GarlaTro.UI.Contracts;
using System.Globalization;
using System;

namespace GarlaTro.Magneto.MissionControl.UI.WindowStrategies
{
	internal sealed class SplashScreenWindowStrategy : ISplashScreenWindowStrategy
	{
		private readonly IApplicationInfoFactory _applicationInfoFactory;
		private readonly IMetadataRepository _metadataRepository;
		private readonly IVisualUtilities _visualUtilities;
		private readonly IPositionStrategy _positionWindowStrategy;
		private readonly TaskFactory _uiTaskFactory;
		/// <summary>
		/// Used when the metadata repository gives no view size for the entry point.
		/// </summary>
		public static readonly Size DefaultWindowSize = new Size(600, 400);
		
		public SplashScreenWindowStrategy(IApplicationInfoFactory applicationInfoFactory, IMetadataRepository metadataRepository, IVisualUtilities visualUtilities, IPositionStrategy positionWindowStrategy, [Prerequisite(UIExtension.UiPrerequisites.MainUiThread)] TaskFactory uiTaskFactory)
		{
			Guard.ArgumentIsNotNull(applicationInfoFactory, "applicationInfoFactory");
			Guard.ArgumentIsNotNull(metadataRepository, "metadataRepository");
			Guard.ArgumentIsNotNull(uiTaskFactory, "uiTaskFactory");
			Guard.ArgumentIsNotNull(visualUtilities, "visualUtilities");
			Guard.ArgumentIsNotNull(positionWindowStrategy, "positionWindowStrategy");
			
			_applicationInfoFactory = applicationInfoFactory;
			_metadataRepository = metadataRepository;
			_visualUtilities = visualUtilities;
			_positionWindowStrategy = positionWindowStrategy;
			_uiTaskFactory = uiTaskFactory;
		}
		
		public Task<IMissionControlSplashRequest> CreateSplashRequestAsync(DesktopShell.DesktopShellApplicationEntryPointInstanceDto descriptor)
		{
			Guard.ArgumentIsNotNull(descriptor, "descriptor");
			string windowTitle = _metadataRepository.GetViewTitle(descriptor.ApplicationEntryPoint);
			var windowKey = GetWindowPositionKey(descriptor);
			var familyKey = GetWindowPositionFamilyKey(descriptor);
			var size = _metadataRepository.GetViewSize(descriptor.ApplicationEntryPoint) ?? DefaultWindowSize;
			// The strategy picks a position for this window within its family for the given size.
			// The same window key is later passed to OnMove and OnClose.
			var windowPosition = _positionWindowStrategy.GetPosition(windowKey, familyKey, size);
			return CreateSplashRequestAsync(descriptor, windowTitle, new Rect(windowPosition, size));
		}
		
		public Task<IMissionControlSplashRequest> CreateSplashRequestAsync(DesktopShell.DesktopShellApplicationEntryPointInstanceDto descriptor, UIExtension.Windows.WindowLayout windowLayout)
		{
			Guard.ArgumentIsNotNull(descriptor, "descriptor");
			Guard.ArgumentIsNotNull(windowLayout, "windowLayout");
			// Only the position is corrected. The layout's size and window state are kept, and the
			// request is flagged as restored from a layout.
			var newPosition = _positionWindowStrategy.CorrectPosition(windowLayout.Bounds);
			string windowTitle = _metadataRepository.GetViewTitle(descriptor.ApplicationEntryPoint);
			return CreateSplashRequestAsync(descriptor, windowTitle, new Rect(newPosition, windowLayout.Bounds.Size), windowLayout.WindowState, true);
		}

		public void OnClose(DesktopShell.DesktopShellApplicationEntryPointInstanceDto descriptor)
		{
			Guard.ArgumentIsNotNull(descriptor, "descriptor");
			var windowKey = GetWindowPositionKey(descriptor);
			_positionWindowStrategy.OnClose(windowKey);
		}

		public void OnMove(DesktopShell.DesktopShellApplicationEntryPointInstanceDto descriptor, Point newPosition)
		{
			Guard.ArgumentIsNotNull(descriptor, "descriptor");
			var windowKey = GetWindowPositionKey(descriptor);
			_positionWindowStrategy.OnMove(windowKey, newPosition);
		}

		private static bool IsEmpty(byte[] bytes)
		{
			// Null and zero-length arrays both count as a missing icon.
			return bytes == null || bytes.Length == 0;
		}

		private static UiKey GetWindowPositionFamilyKey(DesktopShell.DesktopShellApplicationEntryPointInstanceDto descriptor)
		{
			// All instances of the same application entry point share this family key, built from
			// its string form.
			return UiKey.Create(descriptor.ApplicationEntryPoint.ToString());
		}

		private static UiKey GetWindowPositionKey(DesktopShell.DesktopShellApplicationEntryPointInstanceDto descriptor)
		{
			// Each entry point instance gets its own key, so moves and closes are tracked per
			// window.
			return UiKey.Create(descriptor.EntryPoint.EntryPointInstanceId);
		}
		
		private ImageSource CreateImage(byte[] bytes)
		{
			return _visualUtilities.GetImageFromPngBytes(bytes);
		}
		
		private Task<IMissionControlSplashRequest> CreateSplashRequestAsync(DesktopShell.DesktopShellApplicationEntryPointInstanceDto descriptor, string windowTitle, Rect windowRect, WindowState? windowState = null, bool isRestoredFromLayout = false)
		{
			string message = string.Format(CultureInfo.InvariantCulture, Properties.Resources.SplashScreeenInitialStage, windowTitle);
			var iconBytes = _metadataRepository.GetViewIcon(descriptor.ApplicationEntryPoint);
			// The continuation runs on the UI task factory's scheduler, so the images and other
			// WPF objects are created on that thread. task.Result rethrows if fetching application
			// info failed, which faults the returned task.
			return _applicationInfoFactory.GetApplicationInfoAsync(descriptor).ContinueWith<IMissionControlSplashRequest>(task =>
			{
				var info = task.Result;
				// Prefers the icon from view metadata and falls back to the application info icon
				// only when the metadata icon is missing.
				var img = !IsEmpty(iconBytes) ? CreateImage(iconBytes) : CreateImage(info.IconData);
				// An explicit window state from a restored layout overrides this default;
				// otherwise StartMaximized decides between Maximized and Normal.
				WindowState defaultWindowState = info.StartMaximized ? WindowState.Maximized : WindowState.Normal;
				Magneto.Contracts.SplashRequest splashRequest = new Magneto.Contracts.SplashRequest(new ApplicationInfo(info.DisplayName, info.Version, img, GetDbBrandIcon()), new WindowInfo(windowRect, windowState ?? defaultWindowState), new IndefiniteStage(message));
				// Delay mode is chosen only for a fresh launch whose application info asks to skip
				// the splash screen. For example, restored false with SkipSplashScreen true gives
				// Delay, while restored true gives Default regardless.
				return new MissionControlSplashRequest(isRestoredFromLayout || !info.SkipSplashScreen ? SplashScreenMode.Default : SplashScreenMode.Delay, splashRequest);
			}, _uiTaskFactory.Scheduler);
		}
		
		private System.Windows.Media.DrawingImage GetDbBrandIcon()
		{
			GeometryDrawing drawing = new GeometryDrawing();
			// Parses fixed path markup into the geometry and fills it with white. A new drawing is
			// built on each call.
			drawing.Geometry = Geometry.Parse("F1M22.39,9.008C22.39,9.008 28.508,9.008 28.508,9.008 28.508,9.008 15.59,26.964 15.59,26.964 15.59,26.964 9.472,26.964 9.472,26.964 9.472,26.964 22.39,9.008 22.39,9.008z M7,6C7,6 7,30 7,30 7,30 31,30 31,30 31,30 31,6 31,6 31,6 7,6 7,6z M1.993,1.005C1.993,1.005 35.986,1.005 35.986,1.005 35.986,1.005 35.986,34.998 35.986,34.998 35.986,34.998 1.993,34.998 1.993,34.998 1.993,34.998 1.993,1.005 1.993,1.005z");
			drawing.Brush = System.Windows.Media.Brushes.White;
			return new System.Windows.Media.DrawingImage(drawing);
		}
	}
}
