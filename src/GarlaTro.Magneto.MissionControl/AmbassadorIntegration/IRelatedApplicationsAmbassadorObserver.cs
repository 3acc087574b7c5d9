/*
 * Answers an ambassador's request for groups of related applications for a given component, and
 * launches a related application by identifier; both calls are scoped to the calling application
 * instance.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal interface IRelatedApplicationsAmbassadorObserver
    {
        Task<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> OnGetRelatedApplications
        (
            string applicationInstanceId,
            IAmbassadorComponentDescriptor ambassadorComponentDescriptor
        );

        Task OnLaunchRelatedApplication(string applicationInstanceId, string applicationIdentifier);
    }
}
