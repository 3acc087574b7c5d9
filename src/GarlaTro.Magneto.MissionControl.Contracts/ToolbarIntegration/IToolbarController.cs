/*
 * Declares toolbar operations covering application closing, view and entry-point open, close and
 * failure notifications, related-application lookup and launch, metadata, and reading and writing
 * a mission-control layout held as a string.
 */
using System;
using System.Threading.Tasks;

namespace GarlaTro.Magneto.MissionControl.Contracts.ToolbarIntegration
{
    public interface IToolbarController 
    {
        void CloseApplication(DesktopShellApplicationInstanceDto descriptor);

        /// <summary>
        /// Returns an observable rather than a single value, so a subscriber may receive metadata
        /// more than once.
        /// </summary>
        IObservable<DesktopShellMetadataDto> GetMetadata();

        void OnOpenView(DesktopShellOpenViewEventDto descriptor);

        void OnCloseView(DesktopShellCloseViewEventDto descriptor);

        void OnOpenEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor);

        void OnFaultedEntryPoint(DesktopShellEntryPointLaunchFailedEventDto descriptor);

        void OnCloseEntryPoint(DesktopShellEntryPointClosedEventDto descriptor);

        Task<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> GetRelatedApplications(DesktopShellApplicationEntryPointInstanceDto descriptor);

        Task LaunchRelatedApplication(string applicationIdentifier);

        Task WriteMissionControlLayout(string layout);

        Task<string> ReadMissionControlLayout();
    } 




}
