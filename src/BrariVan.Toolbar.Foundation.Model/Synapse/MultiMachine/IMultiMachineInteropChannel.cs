/*
 * Internal channel that receives byte-array messages as a stream and sends bytes between two
 * broker ids, reporting success.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Synapse.MultiMachine
{
    internal interface IMultiMachineInteropChannel
    {
        IObservable<byte[]> ReceiveMessages();
        Task<bool> TrySendMessage(string currentBrokerId, string remoteBrokerId, byte[] bytes);
    }
}
