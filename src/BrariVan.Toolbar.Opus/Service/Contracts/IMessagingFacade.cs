/*
 * Declares the messaging calls used by this service: invoking an action with a byte payload and
 * receiving bytes back within a timeout, and discovering the candidates for an action on behalf of
 * a user.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Toolbar.Opus.Service.Contracts
{
  internal interface IMessagingFacade
  {
    Task<byte[]> InvokeAction(IApplicationReference applicationReference, IActionReference actionReference,
      IMessageReference inputMessageReference, IMessageReference outputMessageReference, byte[] message, IApplicationReference user, TimeSpan timeout);
    Task<BrariVan.Synapse.Client.Protocol.IDiscoveryCandidate[]> Discover(IActionReference actionReference, IApplicationReference user);
  }
}
