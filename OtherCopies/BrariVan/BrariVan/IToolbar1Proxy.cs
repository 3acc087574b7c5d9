using System;  
using System.CodeDom.Compiler;  
using System.Threading;  
using System.Threading.Tasks;
using BrariVan;
using BrariVan.Toolbar;
using BrariVan.Synapse;
using BrariVan.Synapse.Client;
  
namespace BrariVan  
{  
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]  
    public interface IToolbar1Proxy  
    {  
        int InstanceId { get; }
		Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message);
		Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, TimeSpan timeout);
		Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeLoadFromPreferences1();
		Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message);
		Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message, TimeSpan timeout);
		Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeSaveToPreferences1();
		Task<ApplicationLaunchResponseMessage1> LaunchApplication3(ApplicationLaunchRequestMessage2 message);
		Task<ApplicationLaunchResponseMessage1> LaunchApplication3(ApplicationLaunchRequestMessage2 message, TimeSpan timeout);
		Task<ApplicationLaunchResponseMessage1> LaunchApplication3(ApplicationLaunchRequestMessage2 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeLaunchApplication3();
		Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message);
		Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message, TimeSpan timeout);
		Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeLaunchApplication4();
		Task<IsApplicationRunningResponseMessage1> IsApplicationRunning1(IsApplicationRunningRequestMessage1 message);
		Task<IsApplicationRunningResponseMessage1> IsApplicationRunning1(IsApplicationRunningRequestMessage1 message, TimeSpan timeout);
		Task<IsApplicationRunningResponseMessage1> IsApplicationRunning1(IsApplicationRunningRequestMessage1 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeIsApplicationRunning1();
		Task<GetAvailableApplicationsResponseMessage1> GetAvailableApplications1();
		Task<GetAvailableApplicationsResponseMessage1> GetAvailableApplications1(TimeSpan timeout);
		Task<GetAvailableApplicationsResponseMessage1> GetAvailableApplications1(CancellationToken cancellationToken);
		Task<bool> CanInvokeGetAvailableApplications1();
		Task<VoidMessage1> SaveWorkspace1(WorkspaceIdMessage1 message);
		Task<VoidMessage1> SaveWorkspace1(WorkspaceIdMessage1 message, TimeSpan timeout);
		Task<VoidMessage1> SaveWorkspace1(WorkspaceIdMessage1 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeSaveWorkspace1();
		Task<VoidMessage1> OpenWorkspace2(OpenWorkspaceRequestMessage2 message);
		Task<VoidMessage1> OpenWorkspace2(OpenWorkspaceRequestMessage2 message, TimeSpan timeout);
		Task<VoidMessage1> OpenWorkspace2(OpenWorkspaceRequestMessage2 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeOpenWorkspace2();
		Task<WorkspaceStatusMessage1> GetWorkspaceStatus1(WorkspaceIdMessage1 message);
		Task<WorkspaceStatusMessage1> GetWorkspaceStatus1(WorkspaceIdMessage1 message, TimeSpan timeout);
		Task<WorkspaceStatusMessage1> GetWorkspaceStatus1(WorkspaceIdMessage1 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeGetWorkspaceStatus1();
		Task<WorkspaceStatusMessage2> GetWorkspaceStatus2(WorkspaceIdMessage1 message);
		Task<WorkspaceStatusMessage2> GetWorkspaceStatus2(WorkspaceIdMessage1 message, TimeSpan timeout);
		Task<WorkspaceStatusMessage2> GetWorkspaceStatus2(WorkspaceIdMessage1 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeGetWorkspaceStatus2();
		Task<VoidMessage1> ActivateWindow1(WindowIdMessage1 message);
		Task<VoidMessage1> ActivateWindow1(WindowIdMessage1 message, TimeSpan timeout);
		Task<VoidMessage1> ActivateWindow1(WindowIdMessage1 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeActivateWindow1();
		Task<VoidMessage1> BringWorkspaceToFront1(WorkspaceIdMessage1 message);
		Task<VoidMessage1> BringWorkspaceToFront1(WorkspaceIdMessage1 message, TimeSpan timeout);
		Task<VoidMessage1> BringWorkspaceToFront1(WorkspaceIdMessage1 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeBringWorkspaceToFront1();
		Task<PermissionCollectionMessage1> GetPermissions1(PermissionRequestArgsMessage1 message);
		Task<PermissionCollectionMessage1> GetPermissions1(PermissionRequestArgsMessage1 message, TimeSpan timeout);
		Task<PermissionCollectionMessage1> GetPermissions1(PermissionRequestArgsMessage1 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeGetPermissions1();
		IObservable<SamlMessage1> GetSamlStreaming1();
		IObservable<SamlMessage1> GetSamlStreaming1(TimeSpan timeout);
		IObservable<SamlMessage1> GetSamlStreaming1(CancellationToken cancellationToken);
		Task<bool> CanInvokeGetSamlStreaming1();
		IObservable<WorkspaceStatusMessage2> GetWorkspaceStatusStream1(WorkspaceIdMessage1 message);
		IObservable<WorkspaceStatusMessage2> GetWorkspaceStatusStream1(WorkspaceIdMessage1 message, TimeSpan timeout);
		IObservable<WorkspaceStatusMessage2> GetWorkspaceStatusStream1(WorkspaceIdMessage1 message, CancellationToken cancellationToken);
		Task<bool> CanInvokeGetWorkspaceStatusStream1();
    }  
}  
