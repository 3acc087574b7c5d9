using System;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public interface IDesktopShellServiceProvider
    {
        /// <summary>
        /// An observable that publishes shell metadata.
        /// </summary>
        IObservable<DesktopShellMetadataDto> GetMetadata();

        /// <summary>
        /// Creates observable which sends events about some progress for entry point launch procedure. 
        /// </summary>
        IObservable<DesktopShellProgressDto> OnEntryPointLaunching(DesktopShellEntryPointLaunchingEventDto launchingEvent);

        void OnEntryPointLaunched(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance);
        
        void OnEntryPointLaunchFailed(DesktopShellEntryPointLaunchFailedEventDto launchFailedEvent);

        void OnEntryPointClosed(DesktopShellEntryPointClosedEventDto closedEvent);

        void OnOpenView(DesktopShellOpenViewEventDto openViewEvent);
        
        void OnCloseView(DesktopShellCloseViewEventDto closeViewEvent);

        /// <summary>
        /// Provides entry point details.
        /// </summary>
        Task<DesktopShellEntryPointDetailsDto> GetEntryPointDetails(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance);

        Task CloseApplication(DesktopShellApplicationInstanceDto appInstance);

        /// <summary>
        /// Provides related application items. 
        /// </summary>
        Task<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> GetRelatedApplications(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance);

        Task LaunchRelatedApplication(string appKey);

        #region Ambassador1
        /// <summary>
        /// Writes Mission Control layout to persistent layout.
        /// </summary>
        Task WriteMissionControlLayout(string layout);

        /// <summary>
        /// Reads Mission Control layout stored in persistent layout.
        /// </summary>
        Task<string> ReadMissionControlLayout();

        /// <summary>
        /// innerLayout and legacyLayoutLoading are optional. Both default to null when no layout is
        /// being restored.
        /// </summary>
        Task<IAmbassadorLayoutSetter> LaunchMagnetoApp(string appKey, string appInstanceId, string interopAppInstanceId, UiKey areaId,
            string innerLayout = null, Task legacyLayoutLoading = null);

        Task<IAmbassadorLayoutSetter> LaunchMagnetoDotNetApp(UiKey entryPointId, string appInstanceId, string interopAppInstanceId, UiKey areaId, string bundleKey,
            string innerLayout = null, Task legacyLayoutLoading = null);

        IMissionControlForAmbassador1Client SynapseClient { get; }
        #endregion
    }
}
