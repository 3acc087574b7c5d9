/*
 * Carries a fault as a transit with a reason, a stack trace and a FaultType.
 */
namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    internal interface IFaultMessage : ITransit
    {
        string Reason { get; }
        string StackTrace { get; }
        FaultType Type { get; }
    }
}
