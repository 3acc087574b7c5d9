using System;
using System.AddIn.Contract;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Anchor for the NativeHandleContract Lifetime so that it doesn't get destroyed if we ignore the result of the IPC WCF calls to RemoteView.
    /// </summary>
    public class NativeHandleContractAnchor : IDisposable
    {
        private readonly int _viewToken;

        /// <summary>
        /// nativeHandleContract must not be null, because the constructor calls it at once.
        /// </summary>
        public NativeHandleContractAnchor(INativeHandleContract nativeHandleContract)
        {
            NativeHandleContract = nativeHandleContract;
            // The lifetime token keeps the remote contract alive even if the caller ignores the
            // IPC result. Only Dispose releases it.
            _viewToken = nativeHandleContract.AcquireLifetimeToken();
        }

        public INativeHandleContract NativeHandleContract { get; private set; }

        public void Dispose()
        {
            try
            {
                NativeHandleContract.RevokeLifetimeToken(_viewToken);
            }
            catch (Exception)
            {
                // ignored because the connection could already be closed
            }
        }
    }
}
