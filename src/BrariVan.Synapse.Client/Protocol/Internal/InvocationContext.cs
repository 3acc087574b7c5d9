/*
 * Holds the application instance that started an invocation. The originator is set at construction
 * and is annotated as never null.
 */
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
  internal sealed class InvocationContext : IInvocationContext
  {
    public InvocationContext([NotNull] ApplicationInstanceReference originator)
    {
      Originator = originator;
    }

    public ApplicationInstanceReference Originator { get; private set; }
  }
}
