// The Plexus service descriptor of the Pandora service that ToolbarClient's PandoraServiceProxy calls (BringToFront),
// in the form of 079's AppLaunchService.cs.
using System.Threading.Tasks;
using Plexus.Channels;
using Plexus.Interop;

namespace Generated.BrariVan.Pandora
{
    /// <summary>
    /// Describes a service with one method, BringToFront, whose request and response are both
    /// Empty, so no data moves in either direction and the call itself is the message.
    /// </summary>
    public static class PandoraService
    {
        public const string Id = "brarivan.pandora.PandoraService";
        public const string BringToFrontMethodId = "BringToFront";
        public sealed class Descriptor
        {
            /// <summary>
            /// The setter is private, so the property is assigned only in the constructors and a
            /// Descriptor never changes after it is built.
            /// </summary>
            public UnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> BringToFrontMethod { get; private set; }
            public Descriptor()
            {
                // Without an alias, the method is addressed by service id and method id alone.
                BringToFrontMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>(Id, BringToFrontMethodId);
            }
            public Descriptor(string alias)
            {
                BringToFrontMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, BringToFrontMethodId);
            }
        }
        public interface IBringToFrontImpl
        {
            Task<Google.Protobuf.WellKnownTypes.Empty> BringToFront(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context);
        }
        /// <summary>
        /// On the calling side the caller gets an IUnaryMethodCall rather than a Task, and passes
        /// no MethodCallContext, which only the implementing side receives.
        /// </summary>
        public interface IBringToFrontProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> BringToFront(Google.Protobuf.WellKnownTypes.Empty request);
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
}
