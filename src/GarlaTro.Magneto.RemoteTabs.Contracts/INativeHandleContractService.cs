/*
 * Service contract that exposes, as WCF operations, the members of the add-in IContract (contract
 * query, remote hash, equality, string and lifetime tokens) alongside the native window handle and
 * window commands.
 */
using System;
using System.AddIn.Contract;
using System.ServiceModel;
using System.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [ServiceContract]
    public interface INativeHandleContractService : IDisposable
    {
        [OperationContract]
        IContract QueryContract(string contractIdentifier);

        [OperationContract]
        int GetRemoteHashCode();

        [OperationContract]
        bool RemoteEquals(IContract contract);

        [OperationContract]
        string RemoteToString();

        /// <summary>
        /// The tokens handed out here are the values that RevokeLifetimeToken later receives.
        /// </summary>
        [OperationContract]
        int AcquireLifetimeToken();

        [OperationContract]
        void RevokeLifetimeToken(int token);

        [OperationContract]
        IntPtr GetHandle();

        [OperationContract]
        void ClosingRequest();

        [OperationContract]
        void CloseRequest();

        [OperationContract]
        void Shutdown();

        [OperationContract]
        void SetLocation(Point location);

        [OperationContract]
        void SetIsActive(bool isActive);
    }
}
