/*
 * Builds in-process Magneto windows on the UI task factory of the supplied component context,
 * passing along services and settings captured once at construction.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Magneto.UI.Menu.ViewModels;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Utility;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI.Windows
{
   internal sealed class InProcMagnetoWindowFactory : IFactory<ComponentContext, Task<IMagnetoWindow>>
   {
      private readonly IFactory<ILayoutMenuVm> _layoutMenuVm;
      private readonly IWindowsApi _windowsApi;
      private readonly IIconExtractor _iconExtractor;
      private readonly ICloseAllWindowsActionDetector _closeAllWindowsActionDetector;
      /// <summary>
      /// Applied through a property initializer on each new window rather than through the window
      /// constructor.
      /// </summary>
      private readonly bool _useTitleBarForGroupMoving;
      private readonly IShowWindowContentWhileDraggingStrategy _showWindowContentStrategy;
      private readonly bool _enableGestures;
      private readonly IKeyboardService _keyboardService;

      /// <summary>
      /// Only four dependencies are null-checked; showWindowContentStrategy and keyboardService are
      /// stored as given.
      /// </summary>
      public InProcMagnetoWindowFactory(IFactory<ILayoutMenuVm> layoutMenuVm, IWindowsApi windowsApi,
                                        IIconExtractor iconExtractor,
                                        ICloseAllWindowsActionDetector closeAllWindowsActionDetector,
                                        bool useTitleBarForGroupMoving,
                                        IShowWindowContentWhileDraggingStrategy showWindowContentStrategy, 
                                        bool enableGestures, IKeyboardService keyboardService)
      {
         Guard.ArgumentIsNotNull(windowsApi, nameof(windowsApi));
         Guard.ArgumentIsNotNull(iconExtractor, nameof(iconExtractor));
         Guard.ArgumentIsNotNull(closeAllWindowsActionDetector, nameof(closeAllWindowsActionDetector));
         Guard.ArgumentIsNotNull(layoutMenuVm, nameof(layoutMenuVm));

         _layoutMenuVm = layoutMenuVm;
         _windowsApi = windowsApi;
         _iconExtractor = iconExtractor;
         _closeAllWindowsActionDetector = closeAllWindowsActionDetector;
         _useTitleBarForGroupMoving = useTitleBarForGroupMoving;
         _showWindowContentStrategy = showWindowContentStrategy;
         _enableGestures = enableGestures;
         _keyboardService = keyboardService;
      }

      /// <summary>
      /// Each call takes a fresh layout menu view model from the factory and constructs the window
      /// inside the context's UiTaskFactory. The returned task completes only after the window
      /// exists and UseTitleBarForGroupMoving has been set on it.
      /// </summary>
      public Task<IMagnetoWindow> Create(ComponentContext context)
      {
         return context.UiTaskFactory.StartNew<IMagnetoWindow>(() =>
            new MagnetoWindow(_layoutMenuVm.Create(), _windowsApi, _iconExtractor, _closeAllWindowsActionDetector,
                              _showWindowContentStrategy, _enableGestures, _keyboardService)
            {
               UseTitleBarForGroupMoving = _useTitleBarForGroupMoving
            });
      }
   }
}
