/*
 * Carries the application instance that started an action invocation and passes it to the invoked
 * action.
 */
namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class InvocationContext : IInvocationContext
    {
        public InvocationContext(ApplicationInstanceReference originator)
        {
            Originator = originator;
        }

        public ApplicationInstanceReference Originator { get; private set; }
    }
}
