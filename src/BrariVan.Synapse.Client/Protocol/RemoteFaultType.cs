/*
 * Public fault kinds; values 1 to 4 match the protocol FaultType.
 */
namespace BrariVan.Synapse.Client.Protocol
{
    public enum RemoteFaultType
    {
        InternalError = 1,
        RequestTargetUnavailable = 2,
        TargetDisconnected = 3,
        TargetTimeout = 4
    }
}
