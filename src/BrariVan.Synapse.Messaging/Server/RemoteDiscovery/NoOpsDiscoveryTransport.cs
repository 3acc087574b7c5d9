/*
 * Discovery transport that does nothing: subscribing yields an empty stream that completes at
 * once, and Send and Broadcast return already-completed tasks, so no message leaves or arrives.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server.Utility;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    public class NoOpsDiscoveryTransport : IDiscoveryTransport
    {
        #region Public Methods and Operators

        public Task<IObservable<IDiscoveryMessage>> Subscribe()
        {
            // Subscribers see completion immediately, with no messages.
            return Observable.Empty<IDiscoveryMessage>().ToCompletedTask();
        }

        public Task Send(Guid remoteBrokerId, IDiscoveryMessage message)
        {
            return TaskHelper.CompletedTask;
        }

        public Task Broadcast(IDiscoveryMessage message)
        {
            return TaskHelper.CompletedTask;
        }

        #endregion
    }
}
