/*
 * Sends raw bytes from one broker id to another and receives byte messages; sending reports its
 * outcome as a bool, and receiving can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.SynapseMultiMachineService
{
    public interface IMultiMachineSynapseServiceClient
    {
        Task<bool> TrySendMessage(string currentBrokerId, string remoteBrokerId, byte[] data);
        Task<byte[]> ReceiveMessage(CancellationToken cancellationToken);
    }
}
