/*
 * Multi-machine transport that never delivers or sends. Incoming messages complete at once with no
 * items, and every send reports failure.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Environment.Environment;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Environment.Sandbox
{
    public class NoOpMultiMachineTransport : IMultiMachineTransport
    {
        public IObservable<byte[]> IncomingMessages
        {
            get { return Observable.Empty<byte[]>(); }
        }

        public Task<bool> TrySendToServer(string currentBrokerId, string targetBrokerId, byte[] data)
        {
            // False tells callers the data was not sent.
            return TaskHelper.FromResult(false);
        }
    }
}
