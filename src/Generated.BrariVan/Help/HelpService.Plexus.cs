// The Plexus service descriptor of the help service that ToolbarClient's AutobahnHelpServiceProxy calls (OpenArticle),
// in the form of 079's AppLaunchService.cs; its request message is in HelpMessages.cs.
using System.Threading.Tasks;
using Plexus.Channels;
using Plexus.Interop;

namespace Generated.BrariVan.Help
{
    /// <summary>
    /// Holds the wire names and call shapes of one service with a single unary method, OpenArticle,
    /// which sends an OpenArticleRequest and gets back Empty, so the caller learns only that the
    /// call completed.
    /// </summary>
    public static class AutobahnHelpService
    {
        /// <summary>
        /// Service id; both Descriptor constructors pass it as the first argument to Method.Unary,
        /// so changing it changes the name that every descriptor of this service carries.
        /// </summary>
        public const string Id = "brarivan.help.AutobahnHelpService";
        public const string OpenArticleMethodId = "OpenArticle";
        public sealed class Descriptor
        {
            public UnaryMethod<OpenArticleRequest, Google.Protobuf.WellKnownTypes.Empty> OpenArticleMethod { get; private set; }
            public Descriptor()
            {
                OpenArticleMethod = Method.Unary<OpenArticleRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, OpenArticleMethodId);
            }
            /// <summary>
            /// Places the alias between service id and method id: for example, alias "a" gives
            /// Method.Unary(Id, "a", "OpenArticle").
            /// </summary>
            public Descriptor(string alias)
            {
                OpenArticleMethod = Method.Unary<OpenArticleRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, OpenArticleMethodId);
            }
        }
        public interface IOpenArticleImpl
        {
            Task<Google.Protobuf.WellKnownTypes.Empty> OpenArticle(OpenArticleRequest request, MethodCallContext context);
        }
        public interface IOpenArticleProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> OpenArticle(OpenArticleRequest request);
        }
        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }
        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }
        /// <summary>
        /// Built once when the class is first used and shared by all callers; Id and
        /// OpenArticleMethodId are constants, so they already hold their values when this
        /// initializer runs.
        /// </summary>
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
}
