/*
 * Client-side view of one discovery result, built once from a candidate message. It maps the
 * application, action and message references through the DTO mapper and takes the stream flag,
 * timeout and instance list from the message. Broker is set only when the message has both a
 * broker and a machine name; otherwise it stays null.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Messaging.ProtocolV1;
using DB.ProtoBuf.Common;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
  internal sealed class DiscoveryCandidate : IDiscoveryCandidate
  {
    private BrokerReference _broker;

    public DiscoveryCandidate(DiscoveryCandidateMessage message)
    {
      Application = ProtocolDtoMapper.FromDto(message.Application);
      Action = ProtocolDtoMapper.FromDto(message.Action);
      InputMessage = ProtocolDtoMapper.FromDto(message.InputMessage);
      OutputMessage = ProtocolDtoMapper.FromDto(message.OutputMessage);
      IsStream = message.IsStream;
      TimeoutMs = message.TimeoutMs;
      Instances = message.Instances;
      Broker = CreateReference(message);
    }

    public ApplicationReference Application { get; private set; }
    public ActionReference Action { get; private set; }
    public MessageReference InputMessage { get; private set; }
    public MessageReference OutputMessage { get; private set; }
    public bool IsStream { get; private set; }
    /// <summary>
    /// Milliseconds exactly as received, with no conversion or range check.
    /// </summary>
    public int TimeoutMs { get; private set; }
    public IEnumerable<int> Instances { get; private set; }

    [CanBeNull]
    public BrokerReference Broker
    {
      get { return _broker; }
      [CanBeNull] private set { _broker = value; }
    }

    [CanBeNull]
    private BrokerReference CreateReference(DiscoveryCandidateMessage message)
    {
      if (message.Broker == null)
      {
        return null;
      }

      if (message.MachineName == null)
      {
        return null;
      }

      // The two null checks above guarantee that message.Broker is non-null here, so its Id can be
      // read safely and paired with the machine name.
      return new BrokerReference(message.Broker.Id.Convert(), message.MachineName);
    }
  }
}
