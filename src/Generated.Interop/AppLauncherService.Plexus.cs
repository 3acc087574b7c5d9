// The Plexus service descriptor of the broker's app launcher service that the ToolbarLauncherClient provides and 093's
// AppLauncherServiceImpl implements (Launch, AppLaunchedEventStream): id, methods and per-method
// Impl/Proxy interfaces in the form of InteropServices.Plexus.cs. Its messages are in AppLauncherServiceMessages.cs.
using System.Threading.Tasks;
using Plexus.Channels;
using Plexus.Interop;

namespace Generated.Interop
{
    public static class AppLauncherService
    {
        public const string Id = "interop.AppLauncherService";
        public const string LaunchMethodId = "Launch";
        public const string AppLaunchedEventStreamMethodId = "AppLaunchedEventStream";
        public sealed class Descriptor
        {
            public UnaryMethod<AppLaunchRequest, AppLaunchResponse> LaunchMethod { get; private set; }
            public ServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, AppLaunchedEvent> AppLaunchedEventStreamMethod { get; private set; }
            public Descriptor()
            {
                LaunchMethod = Method.Unary<AppLaunchRequest, AppLaunchResponse>(Id, LaunchMethodId);
                AppLaunchedEventStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, AppLaunchedEvent>(Id, AppLaunchedEventStreamMethodId);
            }
            public Descriptor(string alias)
            {
                LaunchMethod = Method.Unary<AppLaunchRequest, AppLaunchResponse>(Id, alias, LaunchMethodId);
                AppLaunchedEventStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, AppLaunchedEvent>(Id, alias, AppLaunchedEventStreamMethodId);
            }
        }
        public interface ILaunchImpl
        {
            Task<AppLaunchResponse> Launch(AppLaunchRequest request, MethodCallContext context);
        }
        public interface ILaunchProxy
        {
            IUnaryMethodCall<AppLaunchResponse> Launch(AppLaunchRequest request);
        }
        public interface IAppLaunchedEventStreamImpl
        {
            Task AppLaunchedEventStream(Google.Protobuf.WellKnownTypes.Empty request, IWritableChannel<AppLaunchedEvent> responseStream, MethodCallContext context);
        }
        public interface IAppLaunchedEventStreamProxy
        {
            IServerStreamingMethodCall<AppLaunchedEvent> AppLaunchedEventStream(Google.Protobuf.WellKnownTypes.Empty request);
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
