/*
 * Describes the shutdown preparation call as a unary method from PrepareToShutdownRequest to
 * PrepareToShutdownResponse, keyed by the service id and method id constants. A Descriptor builds
 * that method definition, optionally with an alias passed between the two ids. The impl interface
 * is the handler side: it takes a call context and returns a task. The proxy interface starts a
 * call and returns its call object. DefaultDescriptor is created once, without an alias.
 */
using System.Threading.Tasks;
using Plexus.Interop;

namespace Generated.BrariVan
{
    #region Runtime initialization code
    public static class GracefulShutdownService
    {
        public const string Id = "brarivan.GracefulShutdownService";
        public const string PrepareToShutdownMethodId = "PrepareToShutdown";
        public sealed class Descriptor
        {
            public UnaryMethod<PrepareToShutdownRequest, PrepareToShutdownResponse> PrepareToShutdownMethod { get; private set; }
            public Descriptor()
            {
                PrepareToShutdownMethod = Method.Unary<PrepareToShutdownRequest, PrepareToShutdownResponse>(Id, PrepareToShutdownMethodId);
            }
            public Descriptor(string alias)
            {
                PrepareToShutdownMethod = Method.Unary<PrepareToShutdownRequest, PrepareToShutdownResponse>(Id, alias, PrepareToShutdownMethodId);
            }
        }
        public interface IPrepareToShutdownImpl
        {
            Task<PrepareToShutdownResponse> PrepareToShutdown(PrepareToShutdownRequest request, MethodCallContext context);
        }
        public interface IPrepareToShutdownProxy
        {
            IUnaryMethodCall<PrepareToShutdownResponse> PrepareToShutdown(PrepareToShutdownRequest request);
        }
        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }
        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
    #endregion
}
