using System;
using System.CodeDom.Compiler;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar;

namespace BrariVan
{
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.2.0")]
    internal class Toolbar1Proxy : IToolbar1Proxy
    {
        private readonly ISynapseClient _synapseClient;
        private readonly ApplicationInstanceReference _applicationInstanceReference;

        private readonly IActionProxy<SavePreferencesRequestMessage1, VoidMessage1> _proxySaveToPreferences1;
        private readonly IActionProxy<LoadPreferencesRequestMessage1, LoadPreferencesResponseMessage1> _proxyLoadFromPreferences1;
        private readonly IActionProxy<SnapshotReferenceMessage1, SnapshotContentMessage1> _proxyGetSnapshot1;
        private readonly IActionProxy<SnapshotReferenceMessage1, VoidMessage1> _proxyDeleteSnapshot1;
        private readonly IActionProxy<UpdateSnapshotRequestMessage1, VoidMessage1> _proxyUpdateSnapshot1;
        private readonly IActionProxy<CreateSnapshotRequestMessage1, SnapshotReferenceMessage1> _proxyCreateSnapshot1;
        private readonly IActionProxy<SnapshotReferenceMessage1, VoidMessage1> _proxyRestoreSnapshot1;
        private readonly IActionProxy<GetSnapshotsRequestMessage1, GetSnapshotsResponseMessage1> _proxyGetAvailableSnapshots1;

        public int InstanceId
        {
            get { return _applicationInstanceReference.Instance; }
        }

        public Toolbar1Proxy(ISynapseClient client, ApplicationInstanceReference reference)
        {
            _synapseClient = client;
            _applicationInstanceReference = reference;

            _proxySaveToPreferences1 = _synapseClient.CreateActionProxy<SavePreferencesRequestMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.SaveToPreferences.1"));
            _proxyLoadFromPreferences1 = _synapseClient.CreateActionProxy<LoadPreferencesRequestMessage1, LoadPreferencesResponseMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.LoadFromPreferences.1"));
            _proxyGetSnapshot1 = _synapseClient.CreateActionProxy<SnapshotReferenceMessage1, SnapshotContentMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.GetSnapshot.1"));
            _proxyDeleteSnapshot1 = _synapseClient.CreateActionProxy<SnapshotReferenceMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.DeleteSnapshot.1"));
            _proxyUpdateSnapshot1 = _synapseClient.CreateActionProxy<UpdateSnapshotRequestMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.UpdateSnapshot.1"));
            _proxyCreateSnapshot1 = _synapseClient.CreateActionProxy<CreateSnapshotRequestMessage1, SnapshotReferenceMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.CreateSnapshot.1"));
            _proxyRestoreSnapshot1 = _synapseClient.CreateActionProxy<SnapshotReferenceMessage1, VoidMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.RestoreSnapshot.1"));
            _proxyGetAvailableSnapshots1 = _synapseClient.CreateActionProxy<GetSnapshotsRequestMessage1, GetSnapshotsResponseMessage1>(_applicationInstanceReference, new ActionReference("BrariVan.Toolbar.GetAvailableSnapshots.1"));
        }

        #region SaveToPreferences1

        public Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message)
        {
            return _proxySaveToPreferences1.Invoke(message, TimeSpan.FromMilliseconds(60000));
        }

        public Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message, TimeSpan timeout)
        {
            return _proxySaveToPreferences1.Invoke(message, timeout);
        }

        public Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message, CancellationToken cancellationToken)
        {
            return _proxySaveToPreferences1.Invoke(message, cancellationToken);
        }

        public Task<bool> CanInvokeSaveToPreferences1()
        {
            return _proxySaveToPreferences1.CanInvoke();
        }

        #endregion SaveToPreferences1

        #region LoadFromPreferences1

        public Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message)
        {
            return _proxyLoadFromPreferences1.Invoke(message, TimeSpan.FromMilliseconds(30000));
        }

        public Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, TimeSpan timeout)
        {
            return _proxyLoadFromPreferences1.Invoke(message, timeout);
        }

        public Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, CancellationToken cancellationToken)
        {
            return _proxyLoadFromPreferences1.Invoke(message, cancellationToken);
        }

        public Task<bool> CanInvokeLoadFromPreferences1()
        {
            return _proxyLoadFromPreferences1.CanInvoke();
        }

        #endregion LoadFromPreferences1

        #region GetSnapshot1

        public Task<SnapshotContentMessage1> GetSnapshot1(SnapshotReferenceMessage1 message)
        {
            return _proxyGetSnapshot1.Invoke(message, TimeSpan.FromMilliseconds(60000));
        }

        public Task<SnapshotContentMessage1> GetSnapshot1(SnapshotReferenceMessage1 message, TimeSpan timeout)
        {
            return _proxyGetSnapshot1.Invoke(message, timeout);
        }

        public Task<SnapshotContentMessage1> GetSnapshot1(SnapshotReferenceMessage1 message, CancellationToken cancellationToken)
        {
            return _proxyGetSnapshot1.Invoke(message, cancellationToken);
        }

        public Task<bool> CanInvokeGetSnapshot1()
        {
            return _proxyGetSnapshot1.CanInvoke();
        }

        #endregion GetSnapshot1

        #region DeleteSnapshot1

        public Task<VoidMessage1> DeleteSnapshot1(SnapshotReferenceMessage1 message)
        {
            return _proxyDeleteSnapshot1.Invoke(message, TimeSpan.FromMilliseconds(60000));
        }

        public Task<VoidMessage1> DeleteSnapshot1(SnapshotReferenceMessage1 message, TimeSpan timeout)
        {
            return _proxyDeleteSnapshot1.Invoke(message, timeout);
        }

        public Task<VoidMessage1> DeleteSnapshot1(SnapshotReferenceMessage1 message, CancellationToken cancellationToken)
        {
            return _proxyDeleteSnapshot1.Invoke(message, cancellationToken);
        }

        public Task<bool> CanInvokeDeleteSnapshot1()
        {
            return _proxyDeleteSnapshot1.CanInvoke();
        }

        #endregion DeleteSnapshot1

        #region UpdateSnapshot1

        public Task<VoidMessage1> UpdateSnapshot1(UpdateSnapshotRequestMessage1 message)
        {
            return _proxyUpdateSnapshot1.Invoke(message, TimeSpan.FromMilliseconds(60000));
        }

        public Task<VoidMessage1> UpdateSnapshot1(UpdateSnapshotRequestMessage1 message, TimeSpan timeout)
        {
            return _proxyUpdateSnapshot1.Invoke(message, timeout);
        }

        public Task<VoidMessage1> UpdateSnapshot1(UpdateSnapshotRequestMessage1 message, CancellationToken cancellationToken)
        {
            return _proxyUpdateSnapshot1.Invoke(message, cancellationToken);
        }

        public Task<bool> CanInvokeUpdateSnapshot1()
        {
            return _proxyUpdateSnapshot1.CanInvoke();
        }

        #endregion UpdateSnapshot1

        #region CreateSnapshot1

        public Task<SnapshotReferenceMessage1> CreateSnapshot1(CreateSnapshotRequestMessage1 message)
        {
            return _proxyCreateSnapshot1.Invoke(message, TimeSpan.FromMilliseconds(60000));
        }

        public Task<SnapshotReferenceMessage1> CreateSnapshot1(CreateSnapshotRequestMessage1 message, TimeSpan timeout)
        {
            return _proxyCreateSnapshot1.Invoke(message, timeout);
        }

        public Task<SnapshotReferenceMessage1> CreateSnapshot1(CreateSnapshotRequestMessage1 message, CancellationToken cancellationToken)
        {
            return _proxyCreateSnapshot1.Invoke(message, cancellationToken);
        }

        public Task<bool> CanInvokeCreateSnapshot1()
        {
            return _proxyCreateSnapshot1.CanInvoke();
        }

        #endregion CreateSnapshot1

        #region RestoreSnapshot1

        public Task<VoidMessage1> RestoreSnapshot1(SnapshotReferenceMessage1 message)
        {
            return _proxyRestoreSnapshot1.Invoke(message, TimeSpan.FromMilliseconds(60000));
        }

        public Task<VoidMessage1> RestoreSnapshot1(SnapshotReferenceMessage1 message, TimeSpan timeout)
        {
            return _proxyRestoreSnapshot1.Invoke(message, timeout);
        }

        public Task<VoidMessage1> RestoreSnapshot1(SnapshotReferenceMessage1 message, CancellationToken cancellationToken)
        {
            return _proxyRestoreSnapshot1.Invoke(message, cancellationToken);
        }

        public Task<bool> CanInvokeRestoreSnapshot1()
        {
            return _proxyRestoreSnapshot1.CanInvoke();
        }

        #endregion RestoreSnapshot1

        #region GetAvailableSnapshots1

        public Task<GetSnapshotsResponseMessage1> GetAvailableSnapshots1(GetSnapshotsRequestMessage1 message)
        {
            return _proxyGetAvailableSnapshots1.Invoke(message, TimeSpan.FromMilliseconds(60000));
        }

        public Task<GetSnapshotsResponseMessage1> GetAvailableSnapshots1(GetSnapshotsRequestMessage1 message, TimeSpan timeout)
        {
            return _proxyGetAvailableSnapshots1.Invoke(message, timeout);
        }

        public Task<GetSnapshotsResponseMessage1> GetAvailableSnapshots1(GetSnapshotsRequestMessage1 message, CancellationToken cancellationToken)
        {
            return _proxyGetAvailableSnapshots1.Invoke(message, cancellationToken);
        }

        public Task<bool> CanInvokeGetAvailableSnapshots1()
        {
            return _proxyGetAvailableSnapshots1.CanInvoke();
        }

        #endregion GetAvailableSnapshots1
    }
}
