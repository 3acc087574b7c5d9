// The Pandora Plexus service descriptor, in the generated style of the other Plexus services: no
// part holds its generated file; PandoraRunningApplication discovers and calls its BringToFront
// method (Empty to Empty, as ToolbarClient's PandoraServiceProxy names it), and the id follows the
// package naming of the alerts services (brarivan.alerts.*).
using Plexus.Interop;

namespace Generated.BrariVan.Pandora
{
    public static class PandoraService
    {
        public const string Id = "brarivan.pandora.PandoraService";
        public const string BringToFrontMethodId = "BringToFront";
        public sealed class Descriptor
        {
            public UnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> BringToFrontMethod { get; private set; }
            public Descriptor()
            {
                BringToFrontMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>(Id, BringToFrontMethodId);
            }
            public Descriptor(string alias)
            {
                BringToFrontMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, BringToFrontMethodId);
            }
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
