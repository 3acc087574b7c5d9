/*
 * Answers an ambassador's related-application requests through the toolbar controller. A request
 * for related applications is first mapped to an entry point by the entry point source, and only a
 * resolved entry point is passed to the toolbar. Launching forwards just the application
 * identifier.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.ToolbarIntegration;
using GarlaTro.Magneto.MissionControl.UI;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal sealed class RelatedApplicationsObserver : IRelatedApplicationsAmbassadorObserver
    {
        private readonly IToolbarControllerProxy _toolbarController;
        private readonly IUiComponentEntryPointSource _entryPointSource;

        public RelatedApplicationsObserver(IToolbarControllerProxy toolbarController, 
                                           IUiComponentEntryPointSource entryPointSource)
        {
            Guard.ArgumentIsNotNull(toolbarController, nameof(toolbarController));
            Guard.ArgumentIsNotNull(entryPointSource, nameof(entryPointSource));

            _toolbarController = toolbarController;
            _entryPointSource = entryPointSource;
        }

        public Task<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> OnGetRelatedApplications(string applicationInstanceId, 
                                                                                                            IAmbassadorComponentDescriptor ambassadorComponentDescriptor)
        {
            DesktopShellApplicationEntryPointInstanceDto descriptor;
            // When the source cannot map the component, the caller gets a task holding an empty
            // array rather than an error.
            if (_entryPointSource.TryGetEntryPoint(applicationInstanceId, ambassadorComponentDescriptor, out descriptor))
            {
                return _toolbarController.GetRelatedApplications(descriptor);
            }

            return ThreadingExtensions.FromValue(new DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[0]);
        }

        public Task OnLaunchRelatedApplication(string applicationInstanceId,
                                               string applicationIdentifier)
        {
            // The application instance id is not used; only the identifier reaches the toolbar.
            return _toolbarController.LaunchRelatedApplication(applicationIdentifier);
        }
    }
}
