#pragma warning disable 0169, 1591

namespace BrariVan
{
    using System;
    using System.Threading.Tasks;
    using BrariVan.Synapse;
    using BrariVan.Synapse.Client;
    using BrariVan.Toolbar;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public interface IToolbar1ActionHost
    {
        [ActionAttribute("BrariVan.Toolbar.LaunchApplication.1")]
        Task<VoidMessage1> LaunchApplication1(RunApplicationParamsMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.LaunchApplication.2")]
        Task<ApplicationLaunchResponseMessage1> LaunchApplication2(ApplicationLaunchRequestMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.LaunchApplication.3")]
        Task<ApplicationLaunchResponseMessage1> LaunchApplication3(ApplicationLaunchRequestMessage2 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.LaunchApplication.4")]
        Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.GetApplicationState.1")]
        Task<GetApplicationStateResponseMessage1> GetApplicationState1(RunApplicationParamsMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.IsCitrixSession.1")]
        Task<IsCitrixSessionResponseMessage1> IsCitrixSession1(VoidMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.IsCitrixSessionConnected.1")]
        Task<IsCitrixSessionConnectedResponseMessage1> IsCitrixSessionConnected1(VoidMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.IsApplicationRunning.1")]
        Task<IsApplicationRunningResponseMessage1> IsApplicationRunning1(IsApplicationRunningRequestMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.GetAvailableApplications.1")]
        Task<GetAvailableApplicationsResponseMessage1> GetAvailableApplications1(VoidMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.GetIntentsMetadata.1")]
        Task<GetIntentsMetadataResponseMessage1> GetIntentsMetadata1(VoidMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.GetPermissions.1")]
        Task<PermissionCollectionMessage1> GetPermissions1(PermissionRequestArgsMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.BookMisEvent.1")]
        Task<VoidMessage1> BookMisEvent1(MisEventMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.SaveWorkspace.1")]
        Task<VoidMessage1> SaveWorkspace1(WorkspaceIdMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.OpenWorkspace.1")]
        Task<VoidMessage1> OpenWorkspace1(OpenWorkspaceRequestMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.OpenWorkspace.2")]
        Task<VoidMessage1> OpenWorkspace2(OpenWorkspaceRequestMessage2 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.GetWorkspaceStatus.1")]
        Task<WorkspaceStatusMessage1> GetWorkspaceStatus1(WorkspaceIdMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.GetWorkspaceStatus.2")]
        Task<WorkspaceStatusMessage2> GetWorkspaceStatus2(WorkspaceIdMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.ActivateWindow.1")]
        Task<VoidMessage1> ActivateWindow1(WindowIdMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.BringWorkspaceToFront.1")]
        Task<VoidMessage1> BringWorkspaceToFront1(WorkspaceIdMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Synapse.TrySendMultiMachineMessage.2")]
        Task<BoolMessage1> TrySendMultiMachineMessage2(MultiMachineMessageMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.SaveToPreferences.1")]
        Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.LoadFromPreferences.1")]
        Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.GetSnapshot.1")]
        Task<SnapshotContentMessage1> GetSnapshot1(SnapshotReferenceMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.DeleteSnapshot.1")]
        Task<VoidMessage1> DeleteSnapshot1(SnapshotReferenceMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.UpdateSnapshot.1")]
        Task<VoidMessage1> UpdateSnapshot1(UpdateSnapshotRequestMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.CreateSnapshot.1")]
        Task<SnapshotReferenceMessage1> CreateSnapshot1(CreateSnapshotRequestMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.RestoreSnapshot.1")]
        Task<VoidMessage1> RestoreSnapshot1(SnapshotReferenceMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.GetAvailableSnapshots.1")]
        Task<GetSnapshotsResponseMessage1> GetAvailableSnapshots1(GetSnapshotsRequestMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.IsCitrixSessionConnectedStream.1")]
        IObservable<IsCitrixSessionConnectedResponseMessage1> IsCitrixSessionConnectedStream1(VoidMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.GetSamlStreaming.1")]
        IObservable<SamlMessage1> GetSamlStreaming1(VoidMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.GetWorkspaceStatusStream.1")]
        IObservable<WorkspaceStatusMessage2> GetWorkspaceStatusStream1(WorkspaceIdMessage1 message, IInvocationContext invocationContext);

        [ActionAttribute("BrariVan.Toolbar.GetApplicationVersionUpdateStream.1")]
        IObservable<ApplicationVersionUpdateMessage1> GetApplicationVersionUpdateStream1(ApplicationReferenceMessage1 message, IInvocationContext invocationContext);
    }
}

#pragma warning restore 0169, 1591
