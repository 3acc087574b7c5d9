namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    /// <summary>
    /// A discovery event kind with the info of the broker that sends it.
    /// </summary>
    public sealed class DiscoveryMessage : IDiscoveryMessage
    {
        public DiscoveryMessage(DiscoveryMessageType messageType, IRemoteBrokerInfo data)
        {
            MessageType = messageType;
            Data = data;
        }

        public DiscoveryMessageType MessageType { get; private set; }

        public IRemoteBrokerInfo Data { get; private set; }

        public override string ToString()
        {
            return string.Format("[{0} {1}]", MessageType, Data);
        }
    }
}
