/*
 * Implements INativeHandleContract by forwarding every member as a call on a remote
 * INativeHandleContractService, reached through an IChannelOperationProvider. Results come from
 * the remote side, and the class keeps no state besides the provider.
 */
using System;
using System.AddIn.Contract;
using System.ServiceModel;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Common;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    /// <summary>
    /// Wcf proxy to Remote View Extension side
    /// </summary>
    internal class NativeHandleContractWcfProxy : INativeHandleContract
    {
        public NativeHandleContractWcfProxy(IChannelOperationProvider<INativeHandleContractService> remoteContractChannelOperationProvider)
        {
            // A null provider is rejected here, so the forwarding members never need to check for
            // it.
            Guard.ArgumentIsNotNull(remoteContractChannelOperationProvider, nameof(remoteContractChannelOperationProvider));

            _remoteContractChannelOperationProvider = remoteContractChannelOperationProvider;
        }
        #region INativeHandleContract Members

        public IContract QueryContract(string contractIdentifier)
        {
            // Get is used for members that return a result, and Do for the single void one.
            // Whatever the provider throws on a failed call reaches the caller, except in
            // RevokeLifetimeToken.
            return _remoteContractChannelOperationProvider.Get(s => s.QueryContract(contractIdentifier));
        }

        public int GetRemoteHashCode()
        {
            return _remoteContractChannelOperationProvider.Get(s => s.GetRemoteHashCode());
        }

        public bool RemoteEquals(IContract contract)
        {
            return _remoteContractChannelOperationProvider.Get(s => s.RemoteEquals(contract));
        }

        public string RemoteToString()
        {
            return _remoteContractChannelOperationProvider.Get(s => s.RemoteToString());
        }

        public int AcquireLifetimeToken()
        {
            return _remoteContractChannelOperationProvider.Get(s => s.AcquireLifetimeToken());
        }

        public void RevokeLifetimeToken(int token)
        {
            try
            {
                // Only CommunicationException is swallowed, so revoking quietly does nothing when
                // the channel is gone; any other exception still propagates.
                _remoteContractChannelOperationProvider.Do(s => s.RevokeLifetimeToken(token));
            }
            catch (CommunicationException)
            {
                // Remote Host might already be terminated (e.g via management portal)
            }
        }

        public IntPtr GetHandle()
        {
            return _remoteContractChannelOperationProvider.Get(s => s.GetHandle());
        }

        #endregion
        
        private readonly IChannelOperationProvider<INativeHandleContractService> _remoteContractChannelOperationProvider;
    }
}
