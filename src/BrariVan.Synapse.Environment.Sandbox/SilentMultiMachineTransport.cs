/*
 * Multi-machine transport that discards everything yet reports success. Incoming messages complete
 * at once with no items, and each send ignores its arguments.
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
    public class SilentMultiMachineTransport : IMultiMachineTransport
    {
        public IObservable<byte[]> IncomingMessages
        {
            get { return Observable.Empty<byte[]>(); }
        }

        public Task<bool> TrySendToServer(string currentBrokerId, string targetBrokerId, byte[] data)
        {
            // True makes callers treat every send as delivered. This transport is the default that
            // the factory and the environment use.
            return TaskHelper.FromResult(true);
        }
    }
}
