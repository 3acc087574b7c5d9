/*
 * Sets up a Plexus Interop client under the application id "brarivan.MagnetoWindowManager". The
 * client serves MagnetoLaunchService, whose two unary methods are answered by caller-supplied
 * code, and it calls AppLaunchRibbonService through a proxy. Construction runs from the
 * constructor to CreateClientOptions, then to ServiceBinder.Bind and
 * MagnetoLaunchServiceBinder.Bind, which register the handlers on the options builder before it is
 * built. Handlers come in one of two forms: two delegates wrapped by MagnetoLaunchServiceImpl, or
 * one object that implements both method interfaces, wrapped by MagnetoLaunchServiceImpl<T>.
 */
using System;
using System.Threading.Tasks;
using Plexus.Interop;


namespace Generated.BrariVan
{
    public interface IMagnetoWindowManagerClient : IClient, IDisposable
    {
        MagnetoWindowManagerClient.IAppLaunchRibbonServiceProxy AppLaunchRibbonService { get; }
    }

    public sealed partial class MagnetoWindowManagerClient : ClientBase, IMagnetoWindowManagerClient
    {
        public const string Id = "brarivan.MagnetoWindowManager";

        /// <summary>
        /// Convenience overload that wraps the single service implementation in a ServiceBinder and
        /// chains to the binder-based constructor.
        /// </summary>
        public MagnetoWindowManagerClient(IMagnetoLaunchServiceImpl magnetoLaunchService, Func<ClientOptionsBuilder, ClientOptionsBuilder> setup = null )
            : this(new ServiceBinder(magnetoLaunchService), setup) { }

        public MagnetoWindowManagerClient(ServiceBinder serviceBinder, Func<ClientOptionsBuilder, ClientOptionsBuilder> setup = null) 
            : base(CreateClientOptions(serviceBinder, setup))
        {
            // CallInvoker is provided by ClientBase, so the proxy can be created only after the
            // base constructor has run with the built options; it is assigned once, here.
            AppLaunchRibbonService = new AppLaunchRibbonServiceProxy(CallInvoker);
        }

        /// <summary>
        /// The builder is filled in order: application id and default configuration, then the
        /// provided service, then the optional setup. Because setup runs last, it sees every
        /// earlier setting and can add to it.
        /// </summary>
        private static ClientOptions CreateClientOptions(ServiceBinder serviceBinder, Func<ClientOptionsBuilder, ClientOptionsBuilder> setup = null)
        {
            var builder = new ClientOptionsBuilder()
                .WithApplicationId(Id)
                .WithDefaultConfiguration();
            serviceBinder.Bind(builder);
            if (setup != null)
            {
                // Whatever setup returns is the builder that gets built, so setup must hand back
                // the builder it received or one derived from it.
                builder = setup(builder);
            }
            return builder.Build();
        }

        public IAppLaunchRibbonServiceProxy AppLaunchRibbonService { get; private set; }

        /// <summary>
        /// Public entry point for binding services. It holds exactly one service binder and
        /// forwards the builder through it, returning the updated builder.
        /// </summary>
        public sealed class ServiceBinder
        {
            private MagnetoLaunchServiceBinder _magnetoLaunchServiceBinder;

            public ServiceBinder(IMagnetoLaunchServiceImpl magnetoLaunchService)
            {
                _magnetoLaunchServiceBinder = new MagnetoLaunchServiceBinder(magnetoLaunchService);
            }

            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                builder = _magnetoLaunchServiceBinder.Bind(builder);
                return builder;
            }
        }


        private sealed class MagnetoLaunchServiceBinder 
        {
            private readonly IMagnetoLaunchServiceImpl _impl;

            public MagnetoLaunchServiceBinder(IMagnetoLaunchServiceImpl impl)
            {
                _impl = impl;
            }
            
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                // Registers the service under MagnetoLaunchService.Id and passes the private Bind
                // overload below as the callback that fills in the service's methods.
                return builder.WithProvidedService(MagnetoLaunchService.Id, Bind);
            }

            /// <summary>
            /// Maps each method id constant to the matching method on _impl as a unary handler.
            /// Both methods share the response type LaunchAppResponse but take different request
            /// types.
            /// </summary>
            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {            
                builder = builder.WithUnaryMethod<RelativeLaunchAppRequest, LaunchAppResponse>(MagnetoLaunchService.RelativeLaunchAppMethodId, _impl.RelativeLaunchApp);
                builder = builder.WithUnaryMethod<SiblingLaunchAppRequest, LaunchAppResponse>(MagnetoLaunchService.LaunchAppAsSiblingMethodId, _impl.LaunchAppAsSibling);
                return builder;
            }
        }

        /// <summary>
        /// Adapter for callers who have two separate delegates instead of one object. Each call is
        /// passed straight to its delegate with the same request and context, and the delegate's
        /// task is returned.
        /// </summary>
        public sealed class MagnetoLaunchServiceImpl : IMagnetoLaunchServiceImpl, MagnetoLaunchService.IRelativeLaunchAppImpl, MagnetoLaunchService.ILaunchAppAsSiblingImpl
        {
            private readonly UnaryMethodHandler<RelativeLaunchAppRequest, LaunchAppResponse> _relativeLaunchAppHandler;
            private readonly UnaryMethodHandler<SiblingLaunchAppRequest, LaunchAppResponse> _launchAppAsSiblingHandler;

            public MagnetoLaunchServiceImpl(UnaryMethodHandler<RelativeLaunchAppRequest, LaunchAppResponse> relativeLaunchAppHandler, UnaryMethodHandler<SiblingLaunchAppRequest, LaunchAppResponse> launchAppAsSiblingHandler)
            {
                _relativeLaunchAppHandler = relativeLaunchAppHandler;
                _launchAppAsSiblingHandler = launchAppAsSiblingHandler;
            }

            public Task<LaunchAppResponse> RelativeLaunchApp(RelativeLaunchAppRequest request, MethodCallContext context)
                => _relativeLaunchAppHandler(request, context);

            public Task<LaunchAppResponse> LaunchAppAsSibling(SiblingLaunchAppRequest request, MethodCallContext context)
                => _launchAppAsSiblingHandler(request, context);
        }

        /// <summary>
        /// Adapter for one object of type T that implements both method interfaces. The constraint
        /// on T lets _impl be called directly, and each call is forwarded unchanged.
        /// </summary>
        public sealed class MagnetoLaunchServiceImpl<T> : IMagnetoLaunchServiceImpl, MagnetoLaunchService.IRelativeLaunchAppImpl, MagnetoLaunchService.ILaunchAppAsSiblingImpl where T : MagnetoLaunchService.IRelativeLaunchAppImpl, MagnetoLaunchService.ILaunchAppAsSiblingImpl
        {
            private readonly T _impl;

            public MagnetoLaunchServiceImpl(T impl)
            {
                _impl = impl;
            }

            public Task<LaunchAppResponse> RelativeLaunchApp(RelativeLaunchAppRequest request, MethodCallContext context)
                => _impl.RelativeLaunchApp(request, context);

            public Task<LaunchAppResponse> LaunchAppAsSibling(SiblingLaunchAppRequest request, MethodCallContext context)
                => _impl.LaunchAppAsSibling(request, context);
        }

        public sealed class AppLaunchRibbonServiceProxy : IAppLaunchRibbonServiceProxy,
            AppLaunchRibbonService.IWaitTillInitializedProxy,
            AppLaunchRibbonService.IInitializeRibbonServiceProxy,
            AppLaunchRibbonService.IShowNewWindowLaunchRibbonProxy,
            AppLaunchRibbonService.IShowNewWindowLaunchRibbonForTabProxy,
            AppLaunchRibbonService.IShowNewWindowLaunchRibbonHandleProxy,
            AppLaunchRibbonService.IShowNewWindowLaunchRibbonForTabHandleProxy
        {
            private readonly IClientCallInvoker _callInvoker;
            /// <summary>
            /// A public static, non-readonly field read by every proxy instance on each call.
            /// Reassigning it changes the method descriptors used by all proxies, including ones
            /// already created.
            /// </summary>
            public static AppLaunchRibbonService.Descriptor Descriptor = Generated.BrariVan.AppLaunchRibbonService.DefaultDescriptor;

            public AppLaunchRibbonServiceProxy(IClientCallInvoker callInvoker)
            {
                _callInvoker = callInvoker;
            }

            /// <summary>
            /// Each proxy method only hands the request and its method descriptor to the call
            /// invoker. It returns the resulting IUnaryMethodCall without awaiting it, so the
            /// caller decides how to observe the response.
            /// </summary>
            public IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> WaitTillInitialized(Google.Protobuf.WellKnownTypes.Empty request)
                => _callInvoker.Call(Descriptor.WaitTillInitializedMethod, request);

            public IUnaryMethodCall<RibbonServiceInitializationResult> InitializeRibbonService(Google.Protobuf.WellKnownTypes.Empty request)
                => _callInvoker.Call(Descriptor.InitializeRibbonServiceMethod, request);

            public IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> ShowNewWindowLaunchRibbon(NewWindowLaunchContext request)
                => _callInvoker.Call(Descriptor.ShowNewWindowLaunchRibbonMethod, request);

            public IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> ShowNewWindowLaunchRibbonForTab(NewWindowLaunchContextForTab request)
                => _callInvoker.Call(Descriptor.ShowNewWindowLaunchRibbonForTabMethod, request);

            public IUnaryMethodCall<WindowHandle> ShowNewWindowLaunchRibbonHandle(NewWindowLaunchContext request)
                => _callInvoker.Call(Descriptor.ShowNewWindowLaunchRibbonHandleMethod, request);

            public IUnaryMethodCall<WindowHandle> ShowNewWindowLaunchRibbonForTabHandle(NewWindowLaunchContextForTab request)
                => _callInvoker.Call(Descriptor.ShowNewWindowLaunchRibbonForTabHandleMethod, request);
        }
    }
}
