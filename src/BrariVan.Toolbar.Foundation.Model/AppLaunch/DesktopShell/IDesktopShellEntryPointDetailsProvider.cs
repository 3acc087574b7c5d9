/*
 * For one entry-point instance, returns its details DTO and an array of related-application group
 * descriptors, both synchronously and as arrays rather than lazy sequences.
 */
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellEntryPointDetailsProvider
    {
        DesktopShellEntryPointDetailsDto GetEntryPointDetails(
            DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance);

        DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[] GetRelatedApplications(
            DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance);
    }
}
