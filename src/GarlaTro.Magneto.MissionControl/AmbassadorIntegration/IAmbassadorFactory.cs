/*
 * Connects asynchronously to a controller by application instance id, and takes a disconnect
 * notification for that same id.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal interface IAmbassadorFactory
    {
        Task<IAmbassadorController> ConnectAsync(string applicationInstanceId);
        void OnDisconnected(string applicationInstanceId);
    }
}
