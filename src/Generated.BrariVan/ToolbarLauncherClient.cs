// The toolbar launcher's Plexus client, which 093's ToolbarLauncherClientFactory builds (app id "brarivan.ToolbarLauncher")
// and PlexusBrokerAutofacModule names, in the generated client form of 079's
// MagnetoWindowManager.Plexus.cs, providing the broker's app launcher service (Generated.Interop.AppLauncherService) that
// 093's AppLauncherServiceImpl implements. It consumes no service, so it has no proxies.
using System;
using System.Threading.Tasks;
using Generated.Interop;
using Plexus.Channels;
using Plexus.Interop;

namespace Generated.BrariVan
{
    /// <summary>
    /// Adds no members of its own; it joins IClient and IDisposable so the client can be held and
    /// disposed through one interface.
    /// </summary>
    public interface IToolbarLauncherClient : IClient, IDisposable
    {
    }

    public sealed partial class ToolbarLauncherClient : ClientBase, IToolbarLauncherClient
    {
        /// <summary>
        /// Passed to WithApplicationId, so this is the application id the client presents.
        /// </summary>
        public const string Id = "brarivan.ToolbarLauncher";

        /// <summary>
        /// Wraps the implementation in a ServiceBinder and forwards to the other constructor; setup
        /// is optional and may be left null.
        /// </summary>
        public ToolbarLauncherClient(IAppLauncherServiceImpl appLauncherService, Func<ClientOptionsBuilder, ClientOptionsBuilder> setup = null)
            : this(new ServiceBinder(appLauncherService), setup) { }

        public ToolbarLauncherClient(ServiceBinder serviceBinder, Func<ClientOptionsBuilder, ClientOptionsBuilder> setup = null)
            : base(CreateClientOptions(serviceBinder, setup))
        {
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before the instance exists.
        /// </summary>
        private static ClientOptions CreateClientOptions(ServiceBinder serviceBinder, Func<ClientOptionsBuilder, ClientOptionsBuilder> setup = null)
        {
            var builder = new ClientOptionsBuilder()
                .WithApplicationId(Id)
                .WithDefaultConfiguration();
            // Binding comes after the id and defaults and before setup, so setup runs last on a
            // builder that already has all three.
            serviceBinder.Bind(builder);
            if (setup != null)
            {
                // The builder that setup returns is the one that gets built, so setup must return
                // a builder and not null.
                builder = setup(builder);
            }
            return builder.Build();
        }

        /// <summary>
        /// Joins Launch and AppLaunchedEventStream into the one interface that both binders take.
        /// </summary>
        public interface IAppLauncherServiceImpl :
            AppLauncherService.ILaunchImpl,
            AppLauncherService.IAppLaunchedEventStreamImpl
        {
        }

        public sealed class ServiceBinder
        {
            private readonly AppLauncherServiceBinder _appLauncherServiceBinder;

            public ServiceBinder(IAppLauncherServiceImpl appLauncherService)
            {
                _appLauncherServiceBinder = new AppLauncherServiceBinder(appLauncherService);
            }

            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                builder = _appLauncherServiceBinder.Bind(builder);
                return builder;
            }
        }

        /// <summary>
        /// Private, so outside code reaches it only through ServiceBinder.
        /// </summary>
        private sealed class AppLauncherServiceBinder
        {
            private readonly IAppLauncherServiceImpl _impl;

            public AppLauncherServiceBinder(IAppLauncherServiceImpl impl)
            {
                _impl = impl;
            }

            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                // The method group Bind here selects the private overload below, whose parameter
                // type is ProvidedServiceDefinition.Builder.
                return builder.WithProvidedService(AppLauncherService.Id, Bind);
            }

            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // Each method is registered under its id constant with its request and response
                // types given explicitly: Launch is unary, and AppLaunchedEventStream streams
                // AppLaunchedEvent items for an Empty request.
                builder = builder.WithUnaryMethod<AppLaunchRequest, AppLaunchResponse>(AppLauncherService.LaunchMethodId, _impl.Launch);
                builder = builder.WithServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, AppLaunchedEvent>(AppLauncherService.AppLaunchedEventStreamMethodId, _impl.AppLaunchedEventStream);
                return builder;
            }
        }
    }
}
