namespace BrariVan
{
    using System = global::System;
    using System;
    using System.CodeDom.Compiler;
    using System.Threading;
    using System.Threading.Tasks;

    #region Proxy
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    internal class Toolbar1Proxy : IToolbar1Proxy
    {
        readonly Synapse.Client.ISynapseClient _synapseClient;
        readonly Synapse.Client.ApplicationInstanceReference _applicationInstanceReference;

        readonly Synapse.Client.IActionProxy<Toolbar.LoadPreferencesRequestMessage1, Toolbar.LoadPreferencesResponseMessage1> _proxyLoadFromPreferences1;
        readonly Synapse.Client.IActionProxy<Toolbar.SavePreferencesRequestMessage1, VoidMessage1> _proxySaveToPreferences1;
        readonly Synapse.Client.IActionProxy<Toolbar.ApplicationLaunchRequestMessage2, Toolbar.ApplicationLaunchResponseMessage1> _proxyLaunchApplication3;
        readonly Synapse.Client.IActionProxy<Toolbar.ApplicationLaunchRequestMessage2, Toolbar.ApplicationLaunchResponseMessage2> _proxyLaunchApplication4;
        readonly Synapse.Client.IActionProxy<Toolbar.IsApplicationRunningRequestMessage1, Toolbar.IsApplicationRunningResponseMessage1> _proxyIsApplicationRunning1;
        readonly Synapse.Client.IActionProxy<VoidMessage1, Toolbar.GetAvailableApplicationsResponseMessage1> _proxyGetAvailableApplications1;
        readonly Synapse.Client.IActionProxy<Toolbar.WorkspaceIdMessage1, VoidMessage1> _proxySaveWorkspace1;
        readonly Synapse.Client.IActionProxy<Toolbar.OpenWorkspaceRequestMessage2, VoidMessage1> _proxyOpenWorkspace2;
        readonly Synapse.Client.IActionProxy<Toolbar.WorkspaceIdMessage1, Toolbar.WorkspaceStatusMessage1> _proxyGetWorkspaceStatus1;
        readonly Synapse.Client.IActionProxy<Toolbar.WorkspaceIdMessage1, Toolbar.WorkspaceStatusMessage2> _proxyGetWorkspaceStatus2;
        readonly Synapse.Client.IActionProxy<Toolbar.WindowIdMessage1, VoidMessage1> _proxyActivateWindow1;
        readonly Synapse.Client.IActionProxy<Toolbar.WorkspaceIdMessage1, VoidMessage1> _proxyBringWorkspaceToFront1;
        readonly Synapse.Client.IActionProxy<Toolbar.PermissionRequestArgsMessage1, Toolbar.PermissionCollectionMessage1> _proxyGetPermissions1;
        readonly Synapse.Client.IStreamingActionProxy<VoidMessage1, Toolbar.SamlMessage1> _proxyGetSamlStreaming1;
        readonly Synapse.Client.IStreamingActionProxy<Toolbar.WorkspaceIdMessage1, Toolbar.WorkspaceStatusMessage2> _proxyGetWorkspaceStatusStream1;

        public Toolbar1Proxy(Synapse.Client.ISynapseClient client, Synapse.Client.ApplicationInstanceReference reference)
        {
            _synapseClient = client;
            _applicationInstanceReference = reference;

            _proxyLoadFromPreferences1 = _synapseClient.CreateActionProxy<Toolbar.LoadPreferencesRequestMessage1, Toolbar.LoadPreferencesResponseMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.LoadFromPreferences.1"));
            _proxySaveToPreferences1 = _synapseClient.CreateActionProxy<Toolbar.SavePreferencesRequestMessage1, VoidMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.SaveToPreferences.1"));
            _proxyLaunchApplication3 = _synapseClient.CreateActionProxy<Toolbar.ApplicationLaunchRequestMessage2, Toolbar.ApplicationLaunchResponseMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.LaunchApplication.3"));
            _proxyLaunchApplication4 = _synapseClient.CreateActionProxy<Toolbar.ApplicationLaunchRequestMessage2, Toolbar.ApplicationLaunchResponseMessage2>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.LaunchApplication.4"));
            _proxyIsApplicationRunning1 = _synapseClient.CreateActionProxy<Toolbar.IsApplicationRunningRequestMessage1, Toolbar.IsApplicationRunningResponseMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.IsApplicationRunning.1"));
            _proxyGetAvailableApplications1 = _synapseClient.CreateActionProxy<VoidMessage1, Toolbar.GetAvailableApplicationsResponseMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.GetAvailableApplications.1"));
            _proxySaveWorkspace1 = _synapseClient.CreateActionProxy<Toolbar.WorkspaceIdMessage1, VoidMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.SaveWorkspace.1"));
            _proxyOpenWorkspace2 = _synapseClient.CreateActionProxy<Toolbar.OpenWorkspaceRequestMessage2, VoidMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.OpenWorkspace.2"));
            _proxyGetWorkspaceStatus1 = _synapseClient.CreateActionProxy<Toolbar.WorkspaceIdMessage1, Toolbar.WorkspaceStatusMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.GetWorkspaceStatus.1"));
            _proxyGetWorkspaceStatus2 = _synapseClient.CreateActionProxy<Toolbar.WorkspaceIdMessage1, Toolbar.WorkspaceStatusMessage2>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.GetWorkspaceStatus.2"));
            _proxyActivateWindow1 = _synapseClient.CreateActionProxy<Toolbar.WindowIdMessage1, VoidMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.ActivateWindow.1"));
            _proxyBringWorkspaceToFront1 = _synapseClient.CreateActionProxy<Toolbar.WorkspaceIdMessage1, VoidMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.BringWorkspaceToFront.1"));
            _proxyGetPermissions1 = _synapseClient.CreateActionProxy<Toolbar.PermissionRequestArgsMessage1, Toolbar.PermissionCollectionMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.GetPermissions.1"));
            _proxyGetSamlStreaming1 = _synapseClient.CreateStreamingActionProxy<VoidMessage1, Toolbar.SamlMessage1>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.GetSamlStreaming.1"));
            _proxyGetWorkspaceStatusStream1 = _synapseClient.CreateStreamingActionProxy<Toolbar.WorkspaceIdMessage1, Toolbar.WorkspaceStatusMessage2>(_applicationInstanceReference, new Synapse.Client.ActionReference("BrariVan.Toolbar.GetWorkspaceStatusStream.1"));
        }

        public int InstanceId { get { return _applicationInstanceReference.Instance; } }

        public Task<Toolbar.LoadPreferencesResponseMessage1> LoadFromPreferences1(Toolbar.LoadPreferencesRequestMessage1 message) { return _proxyLoadFromPreferences1.Invoke(message, TimeSpan.FromMilliseconds(30000)); }
        public Task<Toolbar.LoadPreferencesResponseMessage1> LoadFromPreferences1(Toolbar.LoadPreferencesRequestMessage1 message, TimeSpan timeout) { return _proxyLoadFromPreferences1.Invoke(message, timeout); }
        public Task<Toolbar.LoadPreferencesResponseMessage1> LoadFromPreferences1(Toolbar.LoadPreferencesRequestMessage1 message, CancellationToken cancellationToken) { return _proxyLoadFromPreferences1.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeLoadFromPreferences1() { return _proxyLoadFromPreferences1.CanInvoke(); }

        public Task<VoidMessage1> SaveToPreferences1(Toolbar.SavePreferencesRequestMessage1 message) { return _proxySaveToPreferences1.Invoke(message, TimeSpan.FromMilliseconds(60000)); }
        public Task<VoidMessage1> SaveToPreferences1(Toolbar.SavePreferencesRequestMessage1 message, TimeSpan timeout) { return _proxySaveToPreferences1.Invoke(message, timeout); }
        public Task<VoidMessage1> SaveToPreferences1(Toolbar.SavePreferencesRequestMessage1 message, CancellationToken cancellationToken) { return _proxySaveToPreferences1.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeSaveToPreferences1() { return _proxySaveToPreferences1.CanInvoke(); }

        public Task<Toolbar.ApplicationLaunchResponseMessage1> LaunchApplication3(Toolbar.ApplicationLaunchRequestMessage2 message) { return _proxyLaunchApplication3.Invoke(message, TimeSpan.FromMilliseconds(600000)); }
        public Task<Toolbar.ApplicationLaunchResponseMessage1> LaunchApplication3(Toolbar.ApplicationLaunchRequestMessage2 message, TimeSpan timeout) { return _proxyLaunchApplication3.Invoke(message, timeout); }
        public Task<Toolbar.ApplicationLaunchResponseMessage1> LaunchApplication3(Toolbar.ApplicationLaunchRequestMessage2 message, CancellationToken cancellationToken) { return _proxyLaunchApplication3.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeLaunchApplication3() { return _proxyLaunchApplication3.CanInvoke(); }

        public Task<Toolbar.ApplicationLaunchResponseMessage2> LaunchApplication4(Toolbar.ApplicationLaunchRequestMessage2 message) { return _proxyLaunchApplication4.Invoke(message, TimeSpan.FromMilliseconds(600000)); }
        public Task<Toolbar.ApplicationLaunchResponseMessage2> LaunchApplication4(Toolbar.ApplicationLaunchRequestMessage2 message, TimeSpan timeout) { return _proxyLaunchApplication4.Invoke(message, timeout); }
        public Task<Toolbar.ApplicationLaunchResponseMessage2> LaunchApplication4(Toolbar.ApplicationLaunchRequestMessage2 message, CancellationToken cancellationToken) { return _proxyLaunchApplication4.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeLaunchApplication4() { return _proxyLaunchApplication4.CanInvoke(); }

        public Task<Toolbar.IsApplicationRunningResponseMessage1> IsApplicationRunning1(Toolbar.IsApplicationRunningRequestMessage1 message) { return _proxyIsApplicationRunning1.Invoke(message, TimeSpan.FromMilliseconds(60000)); }
        public Task<Toolbar.IsApplicationRunningResponseMessage1> IsApplicationRunning1(Toolbar.IsApplicationRunningRequestMessage1 message, TimeSpan timeout) { return _proxyIsApplicationRunning1.Invoke(message, timeout); }
        public Task<Toolbar.IsApplicationRunningResponseMessage1> IsApplicationRunning1(Toolbar.IsApplicationRunningRequestMessage1 message, CancellationToken cancellationToken) { return _proxyIsApplicationRunning1.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeIsApplicationRunning1() { return _proxyIsApplicationRunning1.CanInvoke(); }

        public Task<Toolbar.GetAvailableApplicationsResponseMessage1> GetAvailableApplications1() { return _proxyGetAvailableApplications1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(60000)); }
        public Task<Toolbar.GetAvailableApplicationsResponseMessage1> GetAvailableApplications1(TimeSpan timeout) { return _proxyGetAvailableApplications1.Invoke(VoidMessage1.Instance, timeout); }
        public Task<Toolbar.GetAvailableApplicationsResponseMessage1> GetAvailableApplications1(CancellationToken cancellationToken) { return _proxyGetAvailableApplications1.Invoke(VoidMessage1.Instance, cancellationToken); }
        public Task<bool> CanInvokeGetAvailableApplications1() { return _proxyGetAvailableApplications1.CanInvoke(); }

        public Task<VoidMessage1> SaveWorkspace1(Toolbar.WorkspaceIdMessage1 message) { return _proxySaveWorkspace1.Invoke(message, TimeSpan.FromMilliseconds(60000)); }
        public Task<VoidMessage1> SaveWorkspace1(Toolbar.WorkspaceIdMessage1 message, TimeSpan timeout) { return _proxySaveWorkspace1.Invoke(message, timeout); }
        public Task<VoidMessage1> SaveWorkspace1(Toolbar.WorkspaceIdMessage1 message, CancellationToken cancellationToken) { return _proxySaveWorkspace1.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeSaveWorkspace1() { return _proxySaveWorkspace1.CanInvoke(); }

        public Task<VoidMessage1> OpenWorkspace2(Toolbar.OpenWorkspaceRequestMessage2 message) { return _proxyOpenWorkspace2.Invoke(message, TimeSpan.FromMilliseconds(60000)); }
        public Task<VoidMessage1> OpenWorkspace2(Toolbar.OpenWorkspaceRequestMessage2 message, TimeSpan timeout) { return _proxyOpenWorkspace2.Invoke(message, timeout); }
        public Task<VoidMessage1> OpenWorkspace2(Toolbar.OpenWorkspaceRequestMessage2 message, CancellationToken cancellationToken) { return _proxyOpenWorkspace2.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeOpenWorkspace2() { return _proxyOpenWorkspace2.CanInvoke(); }

        public Task<Toolbar.WorkspaceStatusMessage1> GetWorkspaceStatus1(Toolbar.WorkspaceIdMessage1 message) { return _proxyGetWorkspaceStatus1.Invoke(message, TimeSpan.FromMilliseconds(60000)); }
        public Task<Toolbar.WorkspaceStatusMessage1> GetWorkspaceStatus1(Toolbar.WorkspaceIdMessage1 message, TimeSpan timeout) { return _proxyGetWorkspaceStatus1.Invoke(message, timeout); }
        public Task<Toolbar.WorkspaceStatusMessage1> GetWorkspaceStatus1(Toolbar.WorkspaceIdMessage1 message, CancellationToken cancellationToken) { return _proxyGetWorkspaceStatus1.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeGetWorkspaceStatus1() { return _proxyGetWorkspaceStatus1.CanInvoke(); }

        public Task<Toolbar.WorkspaceStatusMessage2> GetWorkspaceStatus2(Toolbar.WorkspaceIdMessage1 message) { return _proxyGetWorkspaceStatus2.Invoke(message, TimeSpan.FromMilliseconds(60000)); }
        public Task<Toolbar.WorkspaceStatusMessage2> GetWorkspaceStatus2(Toolbar.WorkspaceIdMessage1 message, TimeSpan timeout) { return _proxyGetWorkspaceStatus2.Invoke(message, timeout); }
        public Task<Toolbar.WorkspaceStatusMessage2> GetWorkspaceStatus2(Toolbar.WorkspaceIdMessage1 message, CancellationToken cancellationToken) { return _proxyGetWorkspaceStatus2.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeGetWorkspaceStatus2() { return _proxyGetWorkspaceStatus2.CanInvoke(); }

        public Task<VoidMessage1> ActivateWindow1(Toolbar.WindowIdMessage1 message) { return _proxyActivateWindow1.Invoke(message, TimeSpan.FromMilliseconds(60000)); }
        public Task<VoidMessage1> ActivateWindow1(Toolbar.WindowIdMessage1 message, TimeSpan timeout) { return _proxyActivateWindow1.Invoke(message, timeout); }
        public Task<VoidMessage1> ActivateWindow1(Toolbar.WindowIdMessage1 message, CancellationToken cancellationToken) { return _proxyActivateWindow1.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeActivateWindow1() { return _proxyActivateWindow1.CanInvoke(); }

        public Task<VoidMessage1> BringWorkspaceToFront1(Toolbar.WorkspaceIdMessage1 message) { return _proxyBringWorkspaceToFront1.Invoke(message, TimeSpan.FromMilliseconds(60000)); }
        public Task<VoidMessage1> BringWorkspaceToFront1(Toolbar.WorkspaceIdMessage1 message, TimeSpan timeout) { return _proxyBringWorkspaceToFront1.Invoke(message, timeout); }
        public Task<VoidMessage1> BringWorkspaceToFront1(Toolbar.WorkspaceIdMessage1 message, CancellationToken cancellationToken) { return _proxyBringWorkspaceToFront1.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeBringWorkspaceToFront1() { return _proxyBringWorkspaceToFront1.CanInvoke(); }

        public Task<Toolbar.PermissionCollectionMessage1> GetPermissions1(Toolbar.PermissionRequestArgsMessage1 message) { return _proxyGetPermissions1.Invoke(message, TimeSpan.FromMilliseconds(60000)); }
        public Task<Toolbar.PermissionCollectionMessage1> GetPermissions1(Toolbar.PermissionRequestArgsMessage1 message, TimeSpan timeout) { return _proxyGetPermissions1.Invoke(message, timeout); }
        public Task<Toolbar.PermissionCollectionMessage1> GetPermissions1(Toolbar.PermissionRequestArgsMessage1 message, CancellationToken cancellationToken) { return _proxyGetPermissions1.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeGetPermissions1() { return _proxyGetPermissions1.CanInvoke(); }

        public IObservable<Toolbar.SamlMessage1> GetSamlStreaming1() { return _proxyGetSamlStreaming1.Invoke(VoidMessage1.Instance, TimeSpan.FromMilliseconds(60000)); }
        public IObservable<Toolbar.SamlMessage1> GetSamlStreaming1(TimeSpan timeout) { return _proxyGetSamlStreaming1.Invoke(VoidMessage1.Instance, timeout); }
        public IObservable<Toolbar.SamlMessage1> GetSamlStreaming1(CancellationToken cancellationToken) { return _proxyGetSamlStreaming1.Invoke(VoidMessage1.Instance, cancellationToken); }
        public Task<bool> CanInvokeGetSamlStreaming1() { return _proxyGetSamlStreaming1.CanInvoke(); }

        public IObservable<Toolbar.WorkspaceStatusMessage2> GetWorkspaceStatusStream1(Toolbar.WorkspaceIdMessage1 message) { return _proxyGetWorkspaceStatusStream1.Invoke(message, TimeSpan.FromMilliseconds(60000)); }
        public IObservable<Toolbar.WorkspaceStatusMessage2> GetWorkspaceStatusStream1(Toolbar.WorkspaceIdMessage1 message, TimeSpan timeout) { return _proxyGetWorkspaceStatusStream1.Invoke(message, timeout); }
        public IObservable<Toolbar.WorkspaceStatusMessage2> GetWorkspaceStatusStream1(Toolbar.WorkspaceIdMessage1 message, CancellationToken cancellationToken) { return _proxyGetWorkspaceStatusStream1.Invoke(message, cancellationToken); }
        public Task<bool> CanInvokeGetWorkspaceStatusStream1() { return _proxyGetWorkspaceStatusStream1.CanInvoke(); }
    }
    #endregion
}
