namespace BrariVan.Synapse.Messaging.Server.StateMachine
{
    /// <summary>
    /// What a state of the server's state machines works on: the request and its context.
    /// </summary>
    internal interface IMachineContext
    {
    }
}
