/*
 * Connects UI component repository notifications to the splash screen controller. Opening a window
 * forwards the component's key and window descriptor to OnShowWindow and returns its result, so a
 * waiting splash can hand over to the window. Opening and closing a component need no splash work
 * and complete at once.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI.Components;
using GarlaTro.UI.Contracts.Windows;
using BrariVan.Common.Extensions;

namespace GarlaTro.Magneto.MissionControl.UI
{
    internal sealed class SplashScreenUiComponentRepositoryObserver : IUiComponentRepositoryObserver
    {
        private readonly ISplashScreenController _splashScreenController;

        public SplashScreenUiComponentRepositoryObserver(ISplashScreenController splashScreenController)
        {
            Guard.ArgumentIsNotNull( splashScreenController, nameof(splashScreenController) );
            _splashScreenController = splashScreenController;
        }

        public Task<bool> OnOpenWindow(IComponent component, IAmbassadorWindowComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull( component, nameof(component) );
            Guard.ArgumentIsNotNull( descriptor, nameof(descriptor) );

            // The task's result is true when a waiting splash took over this window and false when
            // none matched.
            return _splashScreenController.OnShowWindow( component.ComponentKey, descriptor );
        }

        public Task OnOpenComponent(IComponent component, DesktopShellOpenReason reason)
        {
            return ThreadingExtensions.TrueTask;
        }

        public Task OnCloseComponent(IComponent component, DesktopShellCloseReason reason)
        {
            return ThreadingExtensions.TrueTask;
        }
    }
}
