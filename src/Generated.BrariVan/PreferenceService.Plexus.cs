// The Plexus service descriptor of PreferenceService: its id, methods and per-method Impl/Proxy interfaces, as in
// 074's EntitlementService.Plexus.cs, from the service definition that 074's PreferenceService.cs (PreferenceServiceReflection) carries.
using System.Threading.Tasks;
using Plexus.Channels;
using Plexus.Interop;

namespace Generated.BrariVan
{
    #region Runtime initialization code
    /// <summary>
    /// Describes three methods: two unary calls that load and save a preference, and one
    /// server-streaming call that keeps sending preference responses to a subscriber.
    /// </summary>
    public static class PreferenceService
    {
        public const string Id = "brarivan.PreferenceService";
        public const string LoadPreferenceMethodId = "LoadPreference";
        public const string SavePreferenceMethodId = "SavePreference";
        /// <summary>
        /// The OnPreferenceChanged method reuses LoadPreferenceRequest and LoadPreferenceResponse,
        /// so a subscriber sends the same request as a one-time load and receives a stream of
        /// responses of the same shape.
        /// </summary>
        public const string OnPreferenceChangedMethodId = "OnPreferenceChanged";
        public sealed class Descriptor
        {
            public UnaryMethod<LoadPreferenceRequest, LoadPreferenceResponse> LoadPreferenceMethod { get; private set; }
            /// <summary>
            /// Save returns Empty, so the caller learns only that the call completed and gets no
            /// stored value back.
            /// </summary>
            public UnaryMethod<SavePreferenceRequest, Google.Protobuf.WellKnownTypes.Empty> SavePreferenceMethod { get; private set; }
            public ServerStreamingMethod<LoadPreferenceRequest, LoadPreferenceResponse> OnPreferenceChangedMethod { get; private set; }
            /// <summary>
            /// Every method property must be set in both constructors; a property missed in either
            /// one stays null for descriptors built that way.
            /// </summary>
            public Descriptor()
            {
                LoadPreferenceMethod = Method.Unary<LoadPreferenceRequest, LoadPreferenceResponse>(Id, LoadPreferenceMethodId);
                SavePreferenceMethod = Method.Unary<SavePreferenceRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, SavePreferenceMethodId);
                OnPreferenceChangedMethod = Method.ServerStreaming<LoadPreferenceRequest, LoadPreferenceResponse>(Id, OnPreferenceChangedMethodId);
            }
            /// <summary>
            /// Example: new Descriptor("p") builds LoadPreferenceMethod from Method.Unary(Id, "p",
            /// "LoadPreference"), with Id being "brarivan.PreferenceService"; the other two methods
            /// get the same alias.
            /// </summary>
            public Descriptor(string alias)
            {
                LoadPreferenceMethod = Method.Unary<LoadPreferenceRequest, LoadPreferenceResponse>(Id, alias, LoadPreferenceMethodId);
                SavePreferenceMethod = Method.Unary<SavePreferenceRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, SavePreferenceMethodId);
                OnPreferenceChangedMethod = Method.ServerStreaming<LoadPreferenceRequest, LoadPreferenceResponse>(Id, alias, OnPreferenceChangedMethodId);
            }
        }
        public interface ILoadPreferenceImpl
        {
            Task<LoadPreferenceResponse> LoadPreference(LoadPreferenceRequest request, MethodCallContext context);
        }
        public interface ILoadPreferenceProxy
        {
            IUnaryMethodCall<LoadPreferenceResponse> LoadPreference(LoadPreferenceRequest request);
        }
        public interface ISavePreferenceImpl
        {
            Task<Google.Protobuf.WellKnownTypes.Empty> SavePreference(SavePreferenceRequest request, MethodCallContext context);
        }
        public interface ISavePreferenceProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> SavePreference(SavePreferenceRequest request);
        }
        public interface IOnPreferenceChangedImpl
        {
            /// <summary>
            /// The implementation writes each response to responseStream. Unlike the unary Impl
            /// methods, its Task carries no result, because the responses travel through the
            /// channel.
            /// </summary>
            Task OnPreferenceChanged(LoadPreferenceRequest request, IWritableChannel<LoadPreferenceResponse> responseStream, MethodCallContext context);
        }
        public interface IOnPreferenceChangedProxy
        {
            /// <summary>
            /// The caller gets an IServerStreamingMethodCall rather than a single awaited response.
            /// </summary>
            IServerStreamingMethodCall<LoadPreferenceResponse> OnPreferenceChanged(LoadPreferenceRequest request);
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
        /// Built once on first use of the class and shared; Id and the method ids are constants, so
        /// they are ready before this runs.
        /// </summary>
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
    #endregion
}

