/*
 * Extends the ambassador controller contract with an identity, connection state, two awaitable
 * tasks for connecting and shutdown waiting, and a callback for when the application's shutdown
 * has completed.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal interface IAmbassadorControllerProxy : IAmbassadorController 
    {
        string BundleId { get; }
        string ApplicationInstanceId { get; }
        bool IsConnected { get; }
        bool IsMultiProcHostAmbassador { get; }

        Task ConnectTask { get; }
        Task ShutdownWaitingTask { get; }

        void OnApplicationShutdownCompleted();
    }
}
