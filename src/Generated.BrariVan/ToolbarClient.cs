/*
 * Builds a Plexus.Interop client whose application id is the Id constant; it offers fifteen
 * services to other connected applications and holds eight proxies for making outgoing calls.
 * Construction starts from a ServiceBinder, which wraps one implementation per offered service in
 * a private per-service binder. CreateClientOptions runs ServiceBinder.Bind over a
 * ClientOptionsBuilder, where each binder adds one named service and its methods, then applies the
 * optional setup callback and builds the options handed to ClientBase. Only after the base
 * constructor returns does the ToolbarClient constructor create the proxies from the inherited
 * CallInvoker. Each offered service can be supplied either as an Impl class that forwards every
 * method to its own delegate, or as an Impl<T> class that forwards to one object implementing
 * every per-method interface. Apart from the static Descriptor fields of the proxies, every field
 * in these types is readonly and set in a constructor.
 */
using System;
using System.Threading.Tasks;
using Plexus.Interop;
using Generated.BrariVan;
using Generated.BrariVan.Pandora;
using Generated.Interop;
using Generated.BrariVan.Alerts;
using Generated.BrariVan.Help;
namespace Generated.BrariVan
{
    /// <summary>
    ///  C# client for the toolbar application
    /// </summary>
    public sealed partial class ToolbarClient : ClientBase, IToolbarClient
    {
        /// <summary>
        ///  Unique identifier of the application
        /// </summary>
        public const string Id = "brarivan.Toolbar";
        /// <summary>
        /// Has to be static, because it is evaluated as the argument to the base constructor, where
        /// no instance member of ToolbarClient is usable yet. The steps run in a fixed order:
        /// application id and default configuration first, then every provided service from
        /// serviceBinder, then the optional setup callback, and Build last. So setup acts on a
        /// builder that already has the defaults and all fifteen service registrations. A null
        /// serviceBinder fails with NullReferenceException at the Bind call, which aborts
        /// construction before ClientBase runs.
        /// </summary>
        private static ClientOptions CreateClientOptions(ServiceBinder serviceBinder, Func<ClientOptionsBuilder, ClientOptionsBuilder> setup = null)
        {
            // A new ClientOptionsBuilder is started for each client and always gets the Id
            // constant. Two ToolbarClient instances therefore differ only in their bound
            // implementations and in whatever their setup callbacks change.
            ClientOptionsBuilder options = new ClientOptionsBuilder().WithApplicationId(Id).WithDefaultConfiguration();
            // ServiceBinder.Bind calls all fifteen per-service binders, and none can be skipped.
            // Every implementation handed to the constructor ends up registered, whether or not it
            // is usable.
            serviceBinder.Bind(options);
            // With setup null, the builder is built as it stands. Otherwise setup's return value
            // replaces options, so the callback must hand back a builder; returning null would
            // make the Build call below throw NullReferenceException.
            if(setup != null) options = setup(options);
            // Nothing in ToolbarClient keeps a reference to the builder; only the built options
            // are passed on, as the sole argument to the ClientBase constructor.
            return options.Build();
        }
        /// <summary>
        /// Convenience overload that takes one implementation per provided service, in the same
        /// order as the ServiceBinder constructor, and chains to the ServiceBinder overload. Every
        /// parameter has a distinct interface type, so two swapped arguments at a call site fail to
        /// compile. A null implementation is not rejected here. It surfaces as a
        /// NullReferenceException when that service's registration callback forms a delegate from
        /// it.
        /// </summary>
        public ToolbarClient(
            IAppLaunchServiceImpl appLaunchService,
            IPreferenceServiceImpl preferenceService,
            IAuthServiceImpl authService,
            IWorkspaceServiceImpl workspaceService,
            IPopupServiceImpl popupService,
            IEntitlementServiceImpl entitlementService,
            IAppManagementServiceImpl appManagementService,
            ISecondaryLoginServiceImpl secondaryLoginService,
            IWebAppAuthenticationServiceImpl webAppAuthenticationService,
            IToolbarUIFeedbackServiceImpl toolbarUIFeedbackService,
            IAppTaggingServiceImpl appTaggingService,
            IUtilitiesServiceImpl utilitiesService,
            IDebuggingServiceImpl debuggingService,
            IAnalyticServiceImpl analyticService,
            ICitrixServiceImpl citrixService,
            Func<ClientOptionsBuilder, ClientOptionsBuilder> setup = null) : this(
                new ServiceBinder(
                appLaunchService, 
                preferenceService, 
                authService, 
                workspaceService, 
                popupService, 
                entitlementService, 
                appManagementService, 
                secondaryLoginService, 
                webAppAuthenticationService, 
                toolbarUIFeedbackService, 
                appTaggingService, 
                utilitiesService, 
                debuggingService, 
                analyticService, 
                citrixService)
                , setup)
        { }

        /// <summary>
        ///  Binds services
        /// </summary>
        public ToolbarClient(ServiceBinder serviceBinder, Func<ClientOptionsBuilder, ClientOptionsBuilder> setup = null) : base(CreateClientOptions(serviceBinder, setup))
        {
            // This body runs after ClientBase's constructor has finished with the options from
            // CreateClientOptions, so the inherited CallInvoker can be read here. Each proxy
            // receives the value of that property and differs from the others only in the
            // descriptor it uses.
            PandoraService = new PandoraServiceProxy(CallInvoker);
            // Proxy construction order has no effect: each proxy constructor only stores the
            // invoker it receives.
            AppLifecycleService = new AppLifecycleServiceProxy(CallInvoker);
            AppMetadataService = new AppMetadataServiceProxy(CallInvoker);
            ContextLinkageService = new ContextLinkageServiceProxy(CallInvoker);
            AppRegistrationService = new AppRegistrationServiceProxy(CallInvoker);
            AlertsDisplayService = new AlertsDisplayServiceProxy(CallInvoker);
            GracefulShutdownService = new GracefulShutdownServiceProxy(CallInvoker);
            AutobahnHelpService = new AutobahnHelpServiceProxy(CallInvoker);
        }

        /// <summary>
        /// Each of these properties holds the proxy created in the constructor above. The setters
        /// are private, so code outside ToolbarClient can read a proxy but cannot replace it.
        /// </summary>
        public IPandoraServiceProxy PandoraService {get; private set;}
        public IAppLifecycleServiceProxy AppLifecycleService {get; private set;}
        public IAppMetadataServiceProxy AppMetadataService {get; private set;}
        public IContextLinkageServiceProxy ContextLinkageService {get; private set;}
        public IAppRegistrationServiceProxy AppRegistrationService {get; private set;}
        public IAlertsDisplayServiceProxy AlertsDisplayService {get; private set;}
        public IGracefulShutdownServiceProxy GracefulShutdownService {get; private set;}
        public IAutobahnHelpServiceProxy AutobahnHelpService {get; private set;}
        /// <summary>
        /// Public holder that turns fifteen service implementations into fifteen per-service
        /// binders and applies them to a client options builder. A caller can build one and pass it
        /// to the second ToolbarClient constructor directly; the fifteen-argument constructor takes
        /// the same path.
        /// </summary>
        public sealed class ServiceBinder
        {
            /// <summary>
            /// Fifteen readonly binder fields, one per provided service, set in the constructor and
            /// read by Bind.
            /// </summary>
            private readonly AppLaunchServiceBinder _appLaunchServiceBinder;
            private readonly PreferenceServiceBinder _preferenceServiceBinder;
            private readonly AuthServiceBinder _authServiceBinder;
            private readonly WorkspaceServiceBinder _workspaceServiceBinder;
            private readonly PopupServiceBinder _popupServiceBinder;
            private readonly EntitlementServiceBinder _entitlementServiceBinder;
            private readonly AppManagementServiceBinder _appManagementServiceBinder;
            private readonly SecondaryLoginServiceBinder _secondaryLoginServiceBinder;
            private readonly WebAppAuthenticationServiceBinder _webAppAuthenticationServiceBinder;
            private readonly ToolbarUIFeedbackServiceBinder _toolbarUIFeedbackServiceBinder;
            private readonly AppTaggingServiceBinder _appTaggingServiceBinder;
            private readonly UtilitiesServiceBinder _utilitiesServiceBinder;
            private readonly DebuggingServiceBinder _debuggingServiceBinder;
            private readonly AnalyticServiceBinder _analyticServiceBinder;
            private readonly CitrixServiceBinder _citrixServiceBinder;
            /// <summary>
            /// Parameter order matches the ToolbarClient convenience constructor. No argument is
            /// checked: each is stored inside its binder, and a null one goes unnoticed until its
            /// registration callback forms delegates from it.
            /// </summary>
            public ServiceBinder(
                IAppLaunchServiceImpl appLaunchService, 
                IPreferenceServiceImpl preferenceService, 
                IAuthServiceImpl authService, 
                IWorkspaceServiceImpl workspaceService, 
                IPopupServiceImpl popupService, 
                IEntitlementServiceImpl entitlementService, 
                IAppManagementServiceImpl appManagementService, 
                ISecondaryLoginServiceImpl secondaryLoginService, 
                IWebAppAuthenticationServiceImpl webAppAuthenticationService, 
                IToolbarUIFeedbackServiceImpl toolbarUIFeedbackService, 
                IAppTaggingServiceImpl appTaggingService, 
                IUtilitiesServiceImpl utilitiesService, 
                IDebuggingServiceImpl debuggingService, 
                IAnalyticServiceImpl analyticService,
                ICitrixServiceImpl citrixService
            )
            {
                // These assignments only wrap each implementation. Their order has no effect,
                // unlike the order of the Bind calls below.
                _appLaunchServiceBinder = new AppLaunchServiceBinder(appLaunchService);
                _preferenceServiceBinder = new PreferenceServiceBinder(preferenceService);
                _authServiceBinder = new AuthServiceBinder(authService);
                _workspaceServiceBinder = new WorkspaceServiceBinder(workspaceService);
                _popupServiceBinder = new PopupServiceBinder(popupService);
                _entitlementServiceBinder = new EntitlementServiceBinder(entitlementService);
                _appManagementServiceBinder = new AppManagementServiceBinder(appManagementService);
                _secondaryLoginServiceBinder = new SecondaryLoginServiceBinder(secondaryLoginService);
                _webAppAuthenticationServiceBinder = new WebAppAuthenticationServiceBinder(webAppAuthenticationService);
                _toolbarUIFeedbackServiceBinder = new ToolbarUIFeedbackServiceBinder(toolbarUIFeedbackService);
                _appTaggingServiceBinder = new AppTaggingServiceBinder(appTaggingService);
                _utilitiesServiceBinder = new UtilitiesServiceBinder(utilitiesService);
                _debuggingServiceBinder = new DebuggingServiceBinder(debuggingService);
                _analyticServiceBinder = new AnalyticServiceBinder(analyticService);
                _citrixServiceBinder = new CitrixServiceBinder(citrixService);
            }

            /// <summary>
            /// Threads one builder through all fifteen binders and reassigns it after each call, so
            /// each binder works on the builder the previous one returned. An exception from any
            /// binder stops the chain there, leaving later services unregistered. Through
            /// CreateClientOptions, that exception also aborts client construction.
            /// </summary>
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                // Each call's result replaces builder before the next binder runs. A binder that
                // returns a different builder instance still passes its registration on to the
                // rest of the chain.
                builder = _appLaunchServiceBinder.Bind(builder);
                builder = _preferenceServiceBinder.Bind(builder);
                builder = _authServiceBinder.Bind(builder);
                builder = _workspaceServiceBinder.Bind(builder);
                builder = _popupServiceBinder.Bind(builder);
                builder = _entitlementServiceBinder.Bind(builder);
                builder = _appManagementServiceBinder.Bind(builder);
                builder = _secondaryLoginServiceBinder.Bind(builder);
                builder = _webAppAuthenticationServiceBinder.Bind(builder);
                builder = _toolbarUIFeedbackServiceBinder.Bind(builder);
                builder = _appTaggingServiceBinder.Bind(builder);
                builder = _utilitiesServiceBinder.Bind(builder);
                builder = _debuggingServiceBinder.Bind(builder);
                builder = _analyticServiceBinder.Bind(builder);
                // The last binder's result is what Bind returns. A new provided service needs a
                // field, a constructor parameter here and in the ToolbarClient convenience
                // constructor, an assignment, and a call in this chain; without the call, the
                // service is left out with no error.
                builder = _citrixServiceBinder.Bind(builder);
                return builder;
            }
        }

        /// <summary>
        /// Private adapter from IAppLaunchServiceImpl to the options builder. It registers the
        /// service name brarivan.AppLaunchService and, inside that service, the two unary methods
        /// of the interface. ServiceBinder creates it and calls its public Bind.
        /// </summary>
        private sealed class AppLaunchServiceBinder
        {
            private readonly IAppLaunchServiceImpl _impl;
            /// <summary>
            /// Stores the implementation without checking it; a null impl is caught only when the
            /// private Bind builds delegates from it.
            /// </summary>
            public AppLaunchServiceBinder(IAppLaunchServiceImpl impl)
            {
                _impl = impl;
            }
            /// <summary>
            /// Hands WithProvidedService the private Bind overload as a callback. The two overloads
            /// share a name and are told apart by parameter type: ClientOptionsBuilder here and
            /// ProvidedServiceDefinition.Builder there.
            /// </summary>
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                return builder.WithProvidedService("brarivan.AppLaunchService", Bind);
            }

            /// <summary>
            /// Each WithUnaryMethod call pairs a method name string with a delegate bound to _impl.
            /// The generic arguments must match the implementation method's signature, so a type
            /// mismatch fails to compile while a misspelled name string does not. If _impl is null,
            /// forming the delegate throws NullReferenceException at this point.
            /// </summary>
            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // LaunchApp maps LaunchAppRequest to LaunchAppResponse. The builder returned by
                // each step is kept, so the next method is added to it.
                builder = builder.WithUnaryMethod<LaunchAppRequest, LaunchAppResponse>("LaunchApp", _impl.LaunchApp);
                // GetAvailableApps carries no input, so its request is protobuf's Empty message.
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, GetAvailableAppsResponse>("GetAvailableApps", _impl.GetAvailableApps);
                return builder;
            }
        }

        /// <summary>
        /// Lets a caller implement the service with one delegate per method instead of writing a
        /// class. Handlers are stored as given, with no null checks. A missing handler surfaces as
        /// NullReferenceException only when its method is called, not when the object is built or
        /// bound.
        /// </summary>
        public sealed class AppLaunchServiceImpl : IAppLaunchServiceImpl
        {
            private readonly UnaryMethodHandler<LaunchAppRequest, LaunchAppResponse> _launchAppHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, GetAvailableAppsResponse> _getAvailableAppsHandler;
            /// <summary>
            /// The two handler types differ in request and response, so passing them in swapped
            /// order does not compile.
            /// </summary>
            public AppLaunchServiceImpl(UnaryMethodHandler<LaunchAppRequest, LaunchAppResponse> launchAppHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, GetAvailableAppsResponse> getAvailableAppsHandler)
            {
                _launchAppHandler = launchAppHandler;
                _getAvailableAppsHandler = getAvailableAppsHandler;
            }

            /// <summary>
            /// Returns the handler's Task untouched: nothing is awaited, wrapped or caught. A
            /// handler that throws synchronously throws straight to the caller, and a faulted Task
            /// reaches the caller as is.
            /// </summary>
            public Task<LaunchAppResponse> LaunchApp(LaunchAppRequest request, MethodCallContext context)
            {
                return _launchAppHandler(request, context);
            }
            /// <summary>
            /// When the delegate registered as GetAvailableApps is invoked, control passes from the
            /// binder's delegate to this method and then to _getAvailableAppsHandler, with the same
            /// request and context.
            /// </summary>
            public Task<GetAvailableAppsResponse> GetAvailableApps(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _getAvailableAppsHandler(request, context);
            }
        }

        /// <summary>
        /// Alternative to the delegate version, where one object T supplies both methods. The where
        /// clause requires T to implement both per-method interfaces, so a T missing either one is
        /// rejected at compile time. The delegate version cannot make that check for a null
        /// handler.
        /// </summary>
        public sealed class AppLaunchServiceImpl<T> : IAppLaunchServiceImpl where T : AppLaunchService.ILaunchAppImpl, AppLaunchService.IGetAvailableAppsImpl
        {
            private readonly T _impl;
            /// <summary>
            /// Keeps the single object that serves every method of this service. There is no null
            /// check: binding succeeds even for a null impl, because the delegates are formed from
            /// this wrapper, and the first forwarded call then throws.
            /// </summary>
            public AppLaunchServiceImpl(T impl)
            {
                _impl = impl;
            }

            /// <summary>
            /// Because _impl is typed by a type parameter, the call goes through the interface
            /// member named in the constraint. An explicit interface implementation on T is
            /// therefore what runs.
            /// </summary>
            public Task<LaunchAppResponse> LaunchApp(LaunchAppRequest request, MethodCallContext context)
            {
                return _impl.LaunchApp(request, context);
            }
            /// <summary>
            /// Same pass-through as LaunchApp: request, context and the returned Task are handed on
            /// unchanged.
            /// </summary>
            public Task<GetAvailableAppsResponse> GetAvailableApps(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.GetAvailableApps(request, context);
            }
        }

        /// <summary>
        /// Registers brarivan.PreferenceService with three methods. Unlike the app-launch binder,
        /// it mixes unary and server-streaming registrations.
        /// </summary>
        private sealed class PreferenceServiceBinder
        {
            private readonly IPreferenceServiceImpl _impl;
            public PreferenceServiceBinder(IPreferenceServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                // The service name string is the only link between this registration and callers,
                // and it is not checked at compile time.
                return builder.WithProvidedService("brarivan.PreferenceService", Bind);
            }

            /// <summary>
            /// Unary and streaming methods are added through different builder methods, and the
            /// delegate shape must match. Streaming delegates take an extra response channel and
            /// return a plain Task.
            /// </summary>
            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // LoadPreference answers one LoadPreferenceRequest with one
                // LoadPreferenceResponse.
                builder = builder.WithUnaryMethod<LoadPreferenceRequest, LoadPreferenceResponse>("LoadPreference", _impl.LoadPreference);
                // SavePreference returns Empty, so the reply carries no data; only the outcome of
                // the call tells the caller anything.
                builder = builder.WithUnaryMethod<SavePreferenceRequest, Google.Protobuf.WellKnownTypes.Empty>("SavePreference", _impl.SavePreference);
                // OnPreferenceChanged reuses the LoadPreference request and response types but is
                // server streaming: for one request, the implementation writes any number of
                // LoadPreferenceResponse messages to the channel. Swapping its delegate with
                // LoadPreference's would not compile, because the delegate shapes differ.
                builder = builder.WithServerStreamingMethod<LoadPreferenceRequest, LoadPreferenceResponse>("OnPreferenceChanged", _impl.OnPreferenceChanged);
                return builder;
            }
        }

        /// <summary>
        /// Delegate-backed implementation of the three preference methods. Two handlers are unary;
        /// the third is a ServerStreamingMethodHandler that also receives the response channel.
        /// </summary>
        public sealed class PreferenceServiceImpl : IPreferenceServiceImpl
        {
            private readonly UnaryMethodHandler<LoadPreferenceRequest, LoadPreferenceResponse> _loadPreferenceHandler;
            private readonly UnaryMethodHandler<SavePreferenceRequest, Google.Protobuf.WellKnownTypes.Empty> _savePreferenceHandler;
            private readonly ServerStreamingMethodHandler<LoadPreferenceRequest, LoadPreferenceResponse> _onPreferenceChangedHandler;
            /// <summary>
            /// All three parameters have different delegate types, so the compiler enforces their
            /// order. A null handler still compiles and only throws when its method is invoked.
            /// </summary>
            public PreferenceServiceImpl(UnaryMethodHandler<LoadPreferenceRequest, LoadPreferenceResponse> loadPreferenceHandler, UnaryMethodHandler<SavePreferenceRequest, Google.Protobuf.WellKnownTypes.Empty> savePreferenceHandler, ServerStreamingMethodHandler<LoadPreferenceRequest, LoadPreferenceResponse> onPreferenceChangedHandler)
            {
                _loadPreferenceHandler = loadPreferenceHandler;
                _savePreferenceHandler = savePreferenceHandler;
                _onPreferenceChangedHandler = onPreferenceChangedHandler;
            }

            public Task<LoadPreferenceResponse> LoadPreference(LoadPreferenceRequest request, MethodCallContext context)
            {
                return _loadPreferenceHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> SavePreference(SavePreferenceRequest request, MethodCallContext context)
            {
                return _savePreferenceHandler(request, context);
            }
            /// <summary>
            /// Passes the caller's responseStream to the handler, which writes preference updates
            /// to it. The Task returned here is the handler's own, so it completes or faults
            /// exactly as the handler's does.
            /// </summary>
            public Task OnPreferenceChanged(LoadPreferenceRequest request, Plexus.Channels.IWritableChannel<LoadPreferenceResponse> responseStream, MethodCallContext context)
            {
                return _onPreferenceChangedHandler(request, responseStream, context);
            }
        }

        /// <summary>
        /// Single-object form: T must implement ILoadPreferenceImpl, ISavePreferenceImpl and
        /// IOnPreferenceChangedImpl together, and this is checked at compile time.
        /// </summary>
        public sealed class PreferenceServiceImpl<T> : IPreferenceServiceImpl where T : PreferenceService.ILoadPreferenceImpl, PreferenceService.ISavePreferenceImpl, PreferenceService.IOnPreferenceChangedImpl
        {
            private readonly T _impl;
            public PreferenceServiceImpl(T impl)
            {
                _impl = impl;
            }

            public Task<LoadPreferenceResponse> LoadPreference(LoadPreferenceRequest request, MethodCallContext context)
            {
                return _impl.LoadPreference(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> SavePreference(SavePreferenceRequest request, MethodCallContext context)
            {
                return _impl.SavePreference(request, context);
            }
            /// <summary>
            /// The streaming call forwards the channel unchanged, so whatever T writes goes
            /// straight to it; nothing here buffers or counts the messages.
            /// </summary>
            public Task OnPreferenceChanged(LoadPreferenceRequest request, Plexus.Channels.IWritableChannel<LoadPreferenceResponse> responseStream, MethodCallContext context)
            {
                return _impl.OnPreferenceChanged(request, responseStream, context);
            }
        }

        /// <summary>
        /// Registers brarivan.AuthService, which has exactly one method, and that method is server
        /// streaming.
        /// </summary>
        private sealed class AuthServiceBinder
        {
            private readonly IAuthServiceImpl _impl;
            public AuthServiceBinder(IAuthServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                // Same shape as the other binders: the public Bind names the service and leaves
                // method registration to the private overload.
                return builder.WithProvidedService("brarivan.AuthService", Bind);
            }

            /// <summary>
            /// With a single WithServerStreamingMethod call, this service definition has no unary
            /// method at all.
            /// </summary>
            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // GetAuthTokenStream takes Empty and writes AuthToken messages to the response
                // channel; one request may produce any number of tokens.
                builder = builder.WithServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, AuthToken>("GetAuthTokenStream", _impl.GetAuthTokenStream);
                return builder;
            }
        }

        /// <summary>
        /// Holds one streaming handler; the wrapper adds nothing beyond routing the call to it.
        /// </summary>
        public sealed class AuthServiceImpl : IAuthServiceImpl
        {
            private readonly ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, AuthToken> _getAuthTokenStreamHandler;
            /// <summary>
            /// A null getAuthTokenStreamHandler is accepted here and only throws when a stream is
            /// requested.
            /// </summary>
            public AuthServiceImpl(ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, AuthToken> getAuthTokenStreamHandler)
            {
                _getAuthTokenStreamHandler = getAuthTokenStreamHandler;
            }

            /// <summary>
            /// The request, response channel and context reach the handler unchanged, and the
            /// handler's Task is returned as the stream's Task.
            /// </summary>
            public Task GetAuthTokenStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<AuthToken> responseStream, MethodCallContext context)
            {
                return _getAuthTokenStreamHandler(request, responseStream, context);
            }
        }

        /// <summary>
        /// Accepts any T that implements IGetAuthTokenStreamImpl; that constraint is the whole
        /// contract.
        /// </summary>
        public sealed class AuthServiceImpl<T> : IAuthServiceImpl where T : AuthService.IGetAuthTokenStreamImpl
        {
            private readonly T _impl;
            public AuthServiceImpl(T impl)
            {
                _impl = impl;
            }

            /// <summary>
            /// Dispatches to T's IGetAuthTokenStreamImpl member with the same channel.
            /// </summary>
            public Task GetAuthTokenStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<AuthToken> responseStream, MethodCallContext context)
            {
                return _impl.GetAuthTokenStream(request, responseStream, context);
            }
        }

        /// <summary>
        /// Binder for brarivan.WorkspaceService, which has eighteen methods; only the toolbar
        /// feedback service has more.
        /// </summary>
        private sealed class WorkspaceServiceBinder
        {
            private readonly IWorkspaceServiceImpl _impl;
            public WorkspaceServiceBinder(IWorkspaceServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                // Registers under brarivan.WorkspaceService; the callback below adds all eighteen
                // methods to that one service definition.
                return builder.WithProvidedService("brarivan.WorkspaceService", Bind);
            }

            /// <summary>
            /// Registers eighteen methods, four of them server streaming (workspace status, desktop
            /// layout, per-window layout and window events). Several methods share request and
            /// response types, so only the name string and the delegate tell them apart, and a
            /// mix-up between them still compiles.
            /// </summary>
            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // OpenWorkspace takes its own request type and returns Empty, so the reply carries
                // no data.
                builder = builder.WithUnaryMethod<OpenWorkspaceRequest, Google.Protobuf.WellKnownTypes.Empty>("OpenWorkspace", _impl.OpenWorkspace);
                // GetWorkspaceStatus and GetWorkspaceStatusStream on the next line share
                // WorkspaceId and WorkspaceStatusResponse. The unary one answers once; the
                // streaming one writes statuses to a channel.
                builder = builder.WithUnaryMethod<WorkspaceId, WorkspaceStatusResponse>("GetWorkspaceStatus", _impl.GetWorkspaceStatus);
                // Registered with WithServerStreamingMethod, so the delegate must take the
                // response channel; registering it as unary would not compile.
                builder = builder.WithServerStreamingMethod<WorkspaceId, WorkspaceStatusResponse>("GetWorkspaceStatusStream", _impl.GetWorkspaceStatusStream);
                // BringWorkspaceToFront and SaveWorkspace both map WorkspaceId to Empty, so their
                // name strings or delegates could be swapped without a compile error.
                builder = builder.WithUnaryMethod<WorkspaceId, Google.Protobuf.WellKnownTypes.Empty>("BringWorkspaceToFront", _impl.BringWorkspaceToFront);
                builder = builder.WithUnaryMethod<WorkspaceId, Google.Protobuf.WellKnownTypes.Empty>("SaveWorkspace", _impl.SaveWorkspace);
                // ActivateWindow, PinWindow, UnpinWindow and DeleteWindow all take WindowId and
                // return Empty; for callers, only the name string distinguishes them.
                builder = builder.WithUnaryMethod<WindowId, Google.Protobuf.WellKnownTypes.Empty>("ActivateWindow", _impl.ActivateWindow);
                // GetDesktopLayoutStream has no input (Empty) and streams DesktopLayoutResponse
                // messages.
                builder = builder.WithServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, DesktopLayoutResponse>("GetDesktopLayoutStream", _impl.GetDesktopLayoutStream);
                // AddWindows returns its own AddWindowsResponse rather than Empty.
                builder = builder.WithUnaryMethod<AddWindowsRequest, AddWindowsResponse>("AddWindows", _impl.AddWindows);
                // GetPerWindowLayout and GetPerWindowLayoutStream on the next line share
                // PerWindowLayoutRequest and PerWindowLayoutResponse, mirroring the workspace
                // status pair above.
                builder = builder.WithUnaryMethod<PerWindowLayoutRequest, PerWindowLayoutResponse>("GetPerWindowLayout", _impl.GetPerWindowLayout);
                // The streaming half of the per-window pair; its delegate needs the response
                // channel, so it cannot be confused at compile time with the unary one above.
                builder = builder.WithServerStreamingMethod<PerWindowLayoutRequest, PerWindowLayoutResponse>("GetPerWindowLayoutStream", _impl.GetPerWindowLayoutStream);
                // GetWindowEventsStream takes Empty and streams WindowEvent messages; it is the
                // fourth and last streaming method of this service.
                builder = builder.WithServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, WindowEvent>("GetWindowEventsStream", _impl.GetWindowEventsStream);
                builder = builder.WithUnaryMethod<WindowId, Google.Protobuf.WellKnownTypes.Empty>("PinWindow", _impl.PinWindow);
                builder = builder.WithUnaryMethod<WindowId, Google.Protobuf.WellKnownTypes.Empty>("UnpinWindow", _impl.UnpinWindow);
                // ChangeWindowPinnedOrder is the only pin-related call with its own request type,
                // ChangePinnedOrderRequest.
                builder = builder.WithUnaryMethod<ChangePinnedOrderRequest, Google.Protobuf.WellKnownTypes.Empty>("ChangeWindowPinnedOrder", _impl.ChangeWindowPinnedOrder);
                builder = builder.WithUnaryMethod<WindowId, Google.Protobuf.WellKnownTypes.Empty>("DeleteWindow", _impl.DeleteWindow);
                // SaveWindows is the one workspace method whose request and response types are the
                // same, WindowIds.
                builder = builder.WithUnaryMethod<WindowIds, WindowIds>("SaveWindows", _impl.SaveWindows);
                // ForceDeleteWindows also takes WindowIds but returns Empty, so its delegate
                // cannot be swapped with the one for SaveWindows.
                builder = builder.WithUnaryMethod<WindowIds, Google.Protobuf.WellKnownTypes.Empty>("ForceDeleteWindows", _impl.ForceDeleteWindows);
                // CloseWindow uses CloseWindowRequest rather than WindowId, unlike DeleteWindow.
                builder = builder.WithUnaryMethod<CloseWindowRequest, Google.Protobuf.WellKnownTypes.Empty>("CloseWindow", _impl.CloseWindow);
                return builder;
            }
        }

        /// <summary>
        /// Eighteen handler fields, one per registered method. Four are
        /// UnaryMethodHandler&lt;WindowId, Empty&gt; (activate, pin, unpin, delete) and two are
        /// UnaryMethodHandler&lt;WorkspaceId, Empty&gt; (bring to front, save). Passing any of
        /// these in the wrong position compiles and routes calls to the wrong handler.
        /// </summary>
        public sealed class WorkspaceServiceImpl : IWorkspaceServiceImpl
        {
            private readonly UnaryMethodHandler<OpenWorkspaceRequest, Google.Protobuf.WellKnownTypes.Empty> _openWorkspaceHandler;
            private readonly UnaryMethodHandler<WorkspaceId, WorkspaceStatusResponse> _getWorkspaceStatusHandler;
            private readonly ServerStreamingMethodHandler<WorkspaceId, WorkspaceStatusResponse> _getWorkspaceStatusStreamHandler;
            private readonly UnaryMethodHandler<WorkspaceId, Google.Protobuf.WellKnownTypes.Empty> _bringWorkspaceToFrontHandler;
            private readonly UnaryMethodHandler<WorkspaceId, Google.Protobuf.WellKnownTypes.Empty> _saveWorkspaceHandler;
            private readonly UnaryMethodHandler<WindowId, Google.Protobuf.WellKnownTypes.Empty> _activateWindowHandler;
            private readonly ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, DesktopLayoutResponse> _getDesktopLayoutStreamHandler;
            private readonly UnaryMethodHandler<AddWindowsRequest, AddWindowsResponse> _addWindowsHandler;
            private readonly UnaryMethodHandler<PerWindowLayoutRequest, PerWindowLayoutResponse> _getPerWindowLayoutHandler;
            private readonly ServerStreamingMethodHandler<PerWindowLayoutRequest, PerWindowLayoutResponse> _getPerWindowLayoutStreamHandler;
            private readonly ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, WindowEvent> _getWindowEventsStreamHandler;
            private readonly UnaryMethodHandler<WindowId, Google.Protobuf.WellKnownTypes.Empty> _pinWindowHandler;
            private readonly UnaryMethodHandler<WindowId, Google.Protobuf.WellKnownTypes.Empty> _unpinWindowHandler;
            private readonly UnaryMethodHandler<ChangePinnedOrderRequest, Google.Protobuf.WellKnownTypes.Empty> _changeWindowPinnedOrderHandler;
            private readonly UnaryMethodHandler<WindowId, Google.Protobuf.WellKnownTypes.Empty> _deleteWindowHandler;
            private readonly UnaryMethodHandler<WindowIds, WindowIds> _saveWindowsHandler;
            private readonly UnaryMethodHandler<WindowIds, Google.Protobuf.WellKnownTypes.Empty> _forceDeleteWindowsHandler;
            private readonly UnaryMethodHandler<CloseWindowRequest, Google.Protobuf.WellKnownTypes.Empty> _closeWindowHandler;
            /// <summary>
            /// Eighteen positional parameters in field order. Because six of them share just two
            /// delegate types, named arguments at the call site are the dependable way to keep each
            /// handler in its slot.
            /// </summary>
            public WorkspaceServiceImpl(UnaryMethodHandler<OpenWorkspaceRequest, Google.Protobuf.WellKnownTypes.Empty> openWorkspaceHandler, UnaryMethodHandler<WorkspaceId, WorkspaceStatusResponse> getWorkspaceStatusHandler, ServerStreamingMethodHandler<WorkspaceId, WorkspaceStatusResponse> getWorkspaceStatusStreamHandler, UnaryMethodHandler<WorkspaceId, Google.Protobuf.WellKnownTypes.Empty> bringWorkspaceToFrontHandler, UnaryMethodHandler<WorkspaceId, Google.Protobuf.WellKnownTypes.Empty> saveWorkspaceHandler, UnaryMethodHandler<WindowId, Google.Protobuf.WellKnownTypes.Empty> activateWindowHandler, ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, DesktopLayoutResponse> getDesktopLayoutStreamHandler, UnaryMethodHandler<AddWindowsRequest, AddWindowsResponse> addWindowsHandler, UnaryMethodHandler<PerWindowLayoutRequest, PerWindowLayoutResponse> getPerWindowLayoutHandler, ServerStreamingMethodHandler<PerWindowLayoutRequest, PerWindowLayoutResponse> getPerWindowLayoutStreamHandler, ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, WindowEvent> getWindowEventsStreamHandler, UnaryMethodHandler<WindowId, Google.Protobuf.WellKnownTypes.Empty> pinWindowHandler, UnaryMethodHandler<WindowId, Google.Protobuf.WellKnownTypes.Empty> unpinWindowHandler, UnaryMethodHandler<ChangePinnedOrderRequest, Google.Protobuf.WellKnownTypes.Empty> changeWindowPinnedOrderHandler, UnaryMethodHandler<WindowId, Google.Protobuf.WellKnownTypes.Empty> deleteWindowHandler, UnaryMethodHandler<WindowIds, WindowIds> saveWindowsHandler, UnaryMethodHandler<WindowIds, Google.Protobuf.WellKnownTypes.Empty> forceDeleteWindowsHandler, UnaryMethodHandler<CloseWindowRequest, Google.Protobuf.WellKnownTypes.Empty> closeWindowHandler)
            {
                _openWorkspaceHandler = openWorkspaceHandler;
                _getWorkspaceStatusHandler = getWorkspaceStatusHandler;
                _getWorkspaceStatusStreamHandler = getWorkspaceStatusStreamHandler;
                _bringWorkspaceToFrontHandler = bringWorkspaceToFrontHandler;
                _saveWorkspaceHandler = saveWorkspaceHandler;
                _activateWindowHandler = activateWindowHandler;
                _getDesktopLayoutStreamHandler = getDesktopLayoutStreamHandler;
                _addWindowsHandler = addWindowsHandler;
                _getPerWindowLayoutHandler = getPerWindowLayoutHandler;
                _getPerWindowLayoutStreamHandler = getPerWindowLayoutStreamHandler;
                _getWindowEventsStreamHandler = getWindowEventsStreamHandler;
                _pinWindowHandler = pinWindowHandler;
                _unpinWindowHandler = unpinWindowHandler;
                _changeWindowPinnedOrderHandler = changeWindowPinnedOrderHandler;
                _deleteWindowHandler = deleteWindowHandler;
                _saveWindowsHandler = saveWindowsHandler;
                _forceDeleteWindowsHandler = forceDeleteWindowsHandler;
                _closeWindowHandler = closeWindowHandler;
            }

            /// <summary>
            /// Every forwarding method below follows the same rule: it invokes the matching field
            /// with the incoming arguments and returns its Task unchanged. A null field throws
            /// NullReferenceException here, at call time, and only for that method.
            /// </summary>
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenWorkspace(OpenWorkspaceRequest request, MethodCallContext context)
            {
                return _openWorkspaceHandler(request, context);
            }
            public Task<WorkspaceStatusResponse> GetWorkspaceStatus(WorkspaceId request, MethodCallContext context)
            {
                return _getWorkspaceStatusHandler(request, context);
            }
            /// <summary>
            /// Streaming forwards add the response channel as the middle argument. The handler
            /// writes to that channel, and this method returns the handler's Task without observing
            /// it.
            /// </summary>
            public Task GetWorkspaceStatusStream(WorkspaceId request, Plexus.Channels.IWritableChannel<WorkspaceStatusResponse> responseStream, MethodCallContext context)
            {
                return _getWorkspaceStatusStreamHandler(request, responseStream, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> BringWorkspaceToFront(WorkspaceId request, MethodCallContext context)
            {
                return _bringWorkspaceToFrontHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> SaveWorkspace(WorkspaceId request, MethodCallContext context)
            {
                return _saveWorkspaceHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ActivateWindow(WindowId request, MethodCallContext context)
            {
                return _activateWindowHandler(request, context);
            }
            /// <summary>
            /// GetDesktopLayoutStream receives Empty, so the handler's only real inputs are the
            /// channel and the call context.
            /// </summary>
            public Task GetDesktopLayoutStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<DesktopLayoutResponse> responseStream, MethodCallContext context)
            {
                return _getDesktopLayoutStreamHandler(request, responseStream, context);
            }
            public Task<AddWindowsResponse> AddWindows(AddWindowsRequest request, MethodCallContext context)
            {
                return _addWindowsHandler(request, context);
            }
            public Task<PerWindowLayoutResponse> GetPerWindowLayout(PerWindowLayoutRequest request, MethodCallContext context)
            {
                return _getPerWindowLayoutHandler(request, context);
            }
            /// <summary>
            /// Same types as GetPerWindowLayout above, but forwarded together with the channel to
            /// the streaming handler, which is a separate field.
            /// </summary>
            public Task GetPerWindowLayoutStream(PerWindowLayoutRequest request, Plexus.Channels.IWritableChannel<PerWindowLayoutResponse> responseStream, MethodCallContext context)
            {
                return _getPerWindowLayoutStreamHandler(request, responseStream, context);
            }
            /// <summary>
            /// Window events flow from the handler into responseStream; nothing here filters or
            /// transforms them.
            /// </summary>
            public Task GetWindowEventsStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<WindowEvent> responseStream, MethodCallContext context)
            {
                return _getWindowEventsStreamHandler(request, responseStream, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> PinWindow(WindowId request, MethodCallContext context)
            {
                return _pinWindowHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> UnpinWindow(WindowId request, MethodCallContext context)
            {
                return _unpinWindowHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ChangeWindowPinnedOrder(ChangePinnedOrderRequest request, MethodCallContext context)
            {
                return _changeWindowPinnedOrderHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> DeleteWindow(WindowId request, MethodCallContext context)
            {
                return _deleteWindowHandler(request, context);
            }
            /// <summary>
            /// The WindowIds returned come from the handler as is; this class does not compare them
            /// with the request.
            /// </summary>
            public Task<WindowIds> SaveWindows(WindowIds request, MethodCallContext context)
            {
                return _saveWindowsHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ForceDeleteWindows(WindowIds request, MethodCallContext context)
            {
                return _forceDeleteWindowsHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> CloseWindow(CloseWindowRequest request, MethodCallContext context)
            {
                return _closeWindowHandler(request, context);
            }
        }

        /// <summary>
        /// Wraps one object that must implement all eighteen per-method interfaces of the workspace
        /// service; an object missing any one of them fails the where clause at compile time.
        /// </summary>
        public sealed class WorkspaceServiceImpl<T> : IWorkspaceServiceImpl where T : WorkspaceService.IOpenWorkspaceImpl, WorkspaceService.IGetWorkspaceStatusImpl, WorkspaceService.IGetWorkspaceStatusStreamImpl, WorkspaceService.IBringWorkspaceToFrontImpl, WorkspaceService.ISaveWorkspaceImpl, WorkspaceService.IActivateWindowImpl, WorkspaceService.IGetDesktopLayoutStreamImpl, WorkspaceService.IAddWindowsImpl, WorkspaceService.IGetPerWindowLayoutImpl, WorkspaceService.IGetPerWindowLayoutStreamImpl, WorkspaceService.IGetWindowEventsStreamImpl, WorkspaceService.IPinWindowImpl, WorkspaceService.IUnpinWindowImpl, WorkspaceService.IChangeWindowPinnedOrderImpl, WorkspaceService.IDeleteWindowImpl, WorkspaceService.ISaveWindowsImpl, WorkspaceService.IForceDeleteWindowsImpl, WorkspaceService.ICloseWindowImpl
        {
            private readonly T _impl;
            public WorkspaceServiceImpl(T impl)
            {
                _impl = impl;
            }

            /// <summary>
            /// Each method below calls the identically named member of T through its constraint
            /// interface, with the same arguments, and returns its Task unchanged.
            /// </summary>
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenWorkspace(OpenWorkspaceRequest request, MethodCallContext context)
            {
                return _impl.OpenWorkspace(request, context);
            }
            public Task<WorkspaceStatusResponse> GetWorkspaceStatus(WorkspaceId request, MethodCallContext context)
            {
                return _impl.GetWorkspaceStatus(request, context);
            }
            public Task GetWorkspaceStatusStream(WorkspaceId request, Plexus.Channels.IWritableChannel<WorkspaceStatusResponse> responseStream, MethodCallContext context)
            {
                return _impl.GetWorkspaceStatusStream(request, responseStream, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> BringWorkspaceToFront(WorkspaceId request, MethodCallContext context)
            {
                return _impl.BringWorkspaceToFront(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> SaveWorkspace(WorkspaceId request, MethodCallContext context)
            {
                return _impl.SaveWorkspace(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ActivateWindow(WindowId request, MethodCallContext context)
            {
                return _impl.ActivateWindow(request, context);
            }
            public Task GetDesktopLayoutStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<DesktopLayoutResponse> responseStream, MethodCallContext context)
            {
                return _impl.GetDesktopLayoutStream(request, responseStream, context);
            }
            public Task<AddWindowsResponse> AddWindows(AddWindowsRequest request, MethodCallContext context)
            {
                return _impl.AddWindows(request, context);
            }
            public Task<PerWindowLayoutResponse> GetPerWindowLayout(PerWindowLayoutRequest request, MethodCallContext context)
            {
                return _impl.GetPerWindowLayout(request, context);
            }
            /// <summary>
            /// Per-window layout streaming goes to T's IGetPerWindowLayoutStreamImpl member, which
            /// is separate from the unary GetPerWindowLayout even though the types match.
            /// </summary>
            public Task GetPerWindowLayoutStream(PerWindowLayoutRequest request, Plexus.Channels.IWritableChannel<PerWindowLayoutResponse> responseStream, MethodCallContext context)
            {
                return _impl.GetPerWindowLayoutStream(request, responseStream, context);
            }
            public Task GetWindowEventsStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<WindowEvent> responseStream, MethodCallContext context)
            {
                return _impl.GetWindowEventsStream(request, responseStream, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> PinWindow(WindowId request, MethodCallContext context)
            {
                return _impl.PinWindow(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> UnpinWindow(WindowId request, MethodCallContext context)
            {
                return _impl.UnpinWindow(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ChangeWindowPinnedOrder(ChangePinnedOrderRequest request, MethodCallContext context)
            {
                return _impl.ChangeWindowPinnedOrder(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> DeleteWindow(WindowId request, MethodCallContext context)
            {
                return _impl.DeleteWindow(request, context);
            }
            public Task<WindowIds> SaveWindows(WindowIds request, MethodCallContext context)
            {
                return _impl.SaveWindows(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ForceDeleteWindows(WindowIds request, MethodCallContext context)
            {
                return _impl.ForceDeleteWindows(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> CloseWindow(CloseWindowRequest request, MethodCallContext context)
            {
                return _impl.CloseWindow(request, context);
            }
        }

        /// <summary>
        /// Binder for brarivan.PopupService, which exposes the single unary method OpenLink.
        /// </summary>
        private sealed class PopupServiceBinder
        {
            private readonly IPopupServiceImpl _impl;
            public PopupServiceBinder(IPopupServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                // The callback passed here adds OpenLink to the service definition builder it is
                // given and returns that builder.
                return builder.WithProvidedService("brarivan.PopupService", Bind);
            }

            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // OpenLink takes OpenLinkRequest and returns Empty.
                builder = builder.WithUnaryMethod<OpenLinkRequest, Google.Protobuf.WellKnownTypes.Empty>("OpenLink", _impl.OpenLink);
                return builder;
            }
        }

        /// <summary>
        /// Delegate-backed OpenLink; the one handler is stored unchecked and invoked on each call.
        /// </summary>
        public sealed class PopupServiceImpl : IPopupServiceImpl
        {
            private readonly UnaryMethodHandler<OpenLinkRequest, Google.Protobuf.WellKnownTypes.Empty> _openLinkHandler;
            public PopupServiceImpl(UnaryMethodHandler<OpenLinkRequest, Google.Protobuf.WellKnownTypes.Empty> openLinkHandler)
            {
                _openLinkHandler = openLinkHandler;
            }

            /// <summary>
            /// Returns the handler's Task; a null handler throws NullReferenceException here when
            /// OpenLink is called.
            /// </summary>
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenLink(OpenLinkRequest request, MethodCallContext context)
            {
                return _openLinkHandler(request, context);
            }
        }

        /// <summary>
        /// Generic form that requires only IOpenLinkImpl.
        /// </summary>
        public sealed class PopupServiceImpl<T> : IPopupServiceImpl where T : PopupService.IOpenLinkImpl
        {
            private readonly T _impl;
            public PopupServiceImpl(T impl)
            {
                _impl = impl;
            }

            /// <summary>
            /// Forwards to T's OpenLink with request and context unchanged.
            /// </summary>
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenLink(OpenLinkRequest request, MethodCallContext context)
            {
                return _impl.OpenLink(request, context);
            }
        }

        /// <summary>
        /// Binder for brarivan.EntitlementService, which has one unary method.
        /// </summary>
        private sealed class EntitlementServiceBinder
        {
            private readonly IEntitlementServiceImpl _impl;
            public EntitlementServiceBinder(IEntitlementServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                return builder.WithProvidedService("brarivan.EntitlementService", Bind);
            }

            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // GetPermissions maps GetPermissionsRequest to GetPermissionsResponse and is the
                // service's only method.
                builder = builder.WithUnaryMethod<GetPermissionsRequest, GetPermissionsResponse>("GetPermissions", _impl.GetPermissions);
                return builder;
            }
        }

        /// <summary>
        /// Holds the single GetPermissions handler.
        /// </summary>
        public sealed class EntitlementServiceImpl : IEntitlementServiceImpl
        {
            private readonly UnaryMethodHandler<GetPermissionsRequest, GetPermissionsResponse> _getPermissionsHandler;
            public EntitlementServiceImpl(UnaryMethodHandler<GetPermissionsRequest, GetPermissionsResponse> getPermissionsHandler)
            {
                _getPermissionsHandler = getPermissionsHandler;
            }

            /// <summary>
            /// The permission result is whatever the handler's Task yields; this wrapper neither
            /// caches nor inspects it.
            /// </summary>
            public Task<GetPermissionsResponse> GetPermissions(GetPermissionsRequest request, MethodCallContext context)
            {
                return _getPermissionsHandler(request, context);
            }
        }

        /// <summary>
        /// Generic form constrained to IGetPermissionsImpl.
        /// </summary>
        public sealed class EntitlementServiceImpl<T> : IEntitlementServiceImpl where T : EntitlementService.IGetPermissionsImpl
        {
            private readonly T _impl;
            public EntitlementServiceImpl(T impl)
            {
                _impl = impl;
            }

            public Task<GetPermissionsResponse> GetPermissions(GetPermissionsRequest request, MethodCallContext context)
            {
                return _impl.GetPermissions(request, context);
            }
        }

        /// <summary>
        /// Binder for brarivan.AppManagementService: fifteen methods, of which only GetAppList is
        /// server streaming.
        /// </summary>
        private sealed class AppManagementServiceBinder
        {
            private readonly IAppManagementServiceImpl _impl;
            public AppManagementServiceBinder(IAppManagementServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                return builder.WithProvidedService("brarivan.AppManagementService", Bind);
            }

            /// <summary>
            /// Several registrations here share types. TryRepairApp and TryDeleteApp share both
            /// request and response, and GetAppInfo and GetDefaultCustomLocationValue share
            /// GetAppInfoRequest. For the first pair the compiler checks neither the name strings
            /// nor the delegates; for the second it still checks the delegates through the
            /// differing response types.
            /// </summary>
            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // GetAppList takes Empty and streams GetAppListResponse messages, so the app list
                // arrives as a sequence written to the channel rather than as one reply.
                builder = builder.WithServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, GetAppListResponse>("GetAppList", _impl.GetAppList);
                // The eight methods from here through SetFavorite return AppOperationResponse,
                // each with its own request type, so their delegates cannot be swapped without a
                // compile error.
                builder = builder.WithUnaryMethod<GetAppInfoRequest, AppOperationResponse>("GetAppInfo", _impl.GetAppInfo);
                builder = builder.WithUnaryMethod<ChangeAppLocationRequest, AppOperationResponse>("ChangeAppLocation", _impl.ChangeAppLocation);
                builder = builder.WithUnaryMethod<AddCustomLocationRequest, AppOperationResponse>("AddCustomLocation", _impl.AddCustomLocation);
                builder = builder.WithUnaryMethod<ModifyCustomLocationRequest, AppOperationResponse>("ModifyCustomLocation", _impl.ModifyCustomLocation);
                builder = builder.WithUnaryMethod<DeleteCustomLocationRequest, AppOperationResponse>("DeleteCustomLocation", _impl.DeleteCustomLocation);
                builder = builder.WithUnaryMethod<SetLaunchOnStartupRequest, AppOperationResponse>("SetLaunchOnStartup", _impl.SetLaunchOnStartup);
                builder = builder.WithUnaryMethod<SetIsInMyAppsRequest, AppOperationResponse>("SetIsInMyApps", _impl.SetIsInMyApps);
                builder = builder.WithUnaryMethod<SetFavoriteRequest, AppOperationResponse>("SetFavorite", _impl.SetFavorite);
                // RepairApp, DeleteApp and OpenAppInfo return Empty, unlike the
                // AppOperationResponse calls above.
                builder = builder.WithUnaryMethod<RepairAppRequest, Google.Protobuf.WellKnownTypes.Empty>("RepairApp", _impl.RepairApp);
                builder = builder.WithUnaryMethod<DeleteAppRequest, Google.Protobuf.WellKnownTypes.Empty>("DeleteApp", _impl.DeleteApp);
                builder = builder.WithUnaryMethod<OpenAppInfoRequest, Google.Protobuf.WellKnownTypes.Empty>("OpenAppInfo", _impl.OpenAppInfo);
                // TryRepairApp and TryDeleteApp have identical signatures, so the name strings on
                // these two lines are the only thing telling them apart, and swapping the strings
                // or the delegates compiles.
                builder = builder.WithUnaryMethod<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse>("TryRepairApp", _impl.TryRepairApp);
                builder = builder.WithUnaryMethod<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse>("TryDeleteApp", _impl.TryDeleteApp);
                // GetDefaultCustomLocationValue reuses GetAppInfoRequest but returns
                // DefaultCustomLocationValueResponse, so its delegate cannot be confused with the
                // one for GetAppInfo.
                builder = builder.WithUnaryMethod<GetAppInfoRequest, DefaultCustomLocationValueResponse>("GetDefaultCustomLocationValue", _impl.GetDefaultCustomLocationValue);
                return builder;
            }
        }

        /// <summary>
        /// Fifteen handler fields in registration order. tryRepairAppHandler and
        /// tryDeleteAppHandler have the same delegate type, so exchanging them at construction
        /// compiles and sends repair calls to the delete handler and the other way round.
        /// </summary>
        public sealed class AppManagementServiceImpl : IAppManagementServiceImpl
        {
            private readonly ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, GetAppListResponse> _getAppListHandler;
            private readonly UnaryMethodHandler<GetAppInfoRequest, AppOperationResponse> _getAppInfoHandler;
            private readonly UnaryMethodHandler<ChangeAppLocationRequest, AppOperationResponse> _changeAppLocationHandler;
            private readonly UnaryMethodHandler<AddCustomLocationRequest, AppOperationResponse> _addCustomLocationHandler;
            private readonly UnaryMethodHandler<ModifyCustomLocationRequest, AppOperationResponse> _modifyCustomLocationHandler;
            private readonly UnaryMethodHandler<DeleteCustomLocationRequest, AppOperationResponse> _deleteCustomLocationHandler;
            private readonly UnaryMethodHandler<SetLaunchOnStartupRequest, AppOperationResponse> _setLaunchOnStartupHandler;
            private readonly UnaryMethodHandler<SetIsInMyAppsRequest, AppOperationResponse> _setIsInMyAppsHandler;
            private readonly UnaryMethodHandler<SetFavoriteRequest, AppOperationResponse> _setFavoriteHandler;
            private readonly UnaryMethodHandler<RepairAppRequest, Google.Protobuf.WellKnownTypes.Empty> _repairAppHandler;
            private readonly UnaryMethodHandler<DeleteAppRequest, Google.Protobuf.WellKnownTypes.Empty> _deleteAppHandler;
            private readonly UnaryMethodHandler<OpenAppInfoRequest, Google.Protobuf.WellKnownTypes.Empty> _openAppInfoHandler;
            private readonly UnaryMethodHandler<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse> _tryRepairAppHandler;
            private readonly UnaryMethodHandler<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse> _tryDeleteAppHandler;
            private readonly UnaryMethodHandler<GetAppInfoRequest, DefaultCustomLocationValueResponse> _getDefaultCustomLocationValueHandler;
            /// <summary>
            /// Positional parameters follow the field order, with the one streaming handler first.
            /// </summary>
            public AppManagementServiceImpl(ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, GetAppListResponse> getAppListHandler, UnaryMethodHandler<GetAppInfoRequest, AppOperationResponse> getAppInfoHandler, UnaryMethodHandler<ChangeAppLocationRequest, AppOperationResponse> changeAppLocationHandler, UnaryMethodHandler<AddCustomLocationRequest, AppOperationResponse> addCustomLocationHandler, UnaryMethodHandler<ModifyCustomLocationRequest, AppOperationResponse> modifyCustomLocationHandler, UnaryMethodHandler<DeleteCustomLocationRequest, AppOperationResponse> deleteCustomLocationHandler, UnaryMethodHandler<SetLaunchOnStartupRequest, AppOperationResponse> setLaunchOnStartupHandler, UnaryMethodHandler<SetIsInMyAppsRequest, AppOperationResponse> setIsInMyAppsHandler, UnaryMethodHandler<SetFavoriteRequest, AppOperationResponse> setFavoriteHandler, UnaryMethodHandler<RepairAppRequest, Google.Protobuf.WellKnownTypes.Empty> repairAppHandler, UnaryMethodHandler<DeleteAppRequest, Google.Protobuf.WellKnownTypes.Empty> deleteAppHandler, UnaryMethodHandler<OpenAppInfoRequest, Google.Protobuf.WellKnownTypes.Empty> openAppInfoHandler, UnaryMethodHandler<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse> tryRepairAppHandler, UnaryMethodHandler<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse> tryDeleteAppHandler, UnaryMethodHandler<GetAppInfoRequest, DefaultCustomLocationValueResponse> getDefaultCustomLocationValueHandler)
            {
                _getAppListHandler = getAppListHandler;
                _getAppInfoHandler = getAppInfoHandler;
                _changeAppLocationHandler = changeAppLocationHandler;
                _addCustomLocationHandler = addCustomLocationHandler;
                _modifyCustomLocationHandler = modifyCustomLocationHandler;
                _deleteCustomLocationHandler = deleteCustomLocationHandler;
                _setLaunchOnStartupHandler = setLaunchOnStartupHandler;
                _setIsInMyAppsHandler = setIsInMyAppsHandler;
                _setFavoriteHandler = setFavoriteHandler;
                _repairAppHandler = repairAppHandler;
                _deleteAppHandler = deleteAppHandler;
                _openAppInfoHandler = openAppInfoHandler;
                _tryRepairAppHandler = tryRepairAppHandler;
                _tryDeleteAppHandler = tryDeleteAppHandler;
                _getDefaultCustomLocationValueHandler = getDefaultCustomLocationValueHandler;
            }

            /// <summary>
            /// GetAppList forwards the response channel to its handler, which writes the app list
            /// entries there.
            /// </summary>
            public Task GetAppList(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<GetAppListResponse> responseStream, MethodCallContext context)
            {
                return _getAppListHandler(request, responseStream, context);
            }
            public Task<AppOperationResponse> GetAppInfo(GetAppInfoRequest request, MethodCallContext context)
            {
                return _getAppInfoHandler(request, context);
            }
            public Task<AppOperationResponse> ChangeAppLocation(ChangeAppLocationRequest request, MethodCallContext context)
            {
                return _changeAppLocationHandler(request, context);
            }
            public Task<AppOperationResponse> AddCustomLocation(AddCustomLocationRequest request, MethodCallContext context)
            {
                return _addCustomLocationHandler(request, context);
            }
            public Task<AppOperationResponse> ModifyCustomLocation(ModifyCustomLocationRequest request, MethodCallContext context)
            {
                return _modifyCustomLocationHandler(request, context);
            }
            public Task<AppOperationResponse> DeleteCustomLocation(DeleteCustomLocationRequest request, MethodCallContext context)
            {
                return _deleteCustomLocationHandler(request, context);
            }
            public Task<AppOperationResponse> SetLaunchOnStartup(SetLaunchOnStartupRequest request, MethodCallContext context)
            {
                return _setLaunchOnStartupHandler(request, context);
            }
            public Task<AppOperationResponse> SetIsInMyApps(SetIsInMyAppsRequest request, MethodCallContext context)
            {
                return _setIsInMyAppsHandler(request, context);
            }
            public Task<AppOperationResponse> SetFavorite(SetFavoriteRequest request, MethodCallContext context)
            {
                return _setFavoriteHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> RepairApp(RepairAppRequest request, MethodCallContext context)
            {
                return _repairAppHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> DeleteApp(DeleteAppRequest request, MethodCallContext context)
            {
                return _deleteAppHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenAppInfo(OpenAppInfoRequest request, MethodCallContext context)
            {
                return _openAppInfoHandler(request, context);
            }
            /// <summary>
            /// TryRepairApp and TryDeleteApp below invoke different fields even though their
            /// signatures are identical.
            /// </summary>
            public Task<TryRepairOrDeleteAppResponse> TryRepairApp(TryRepairOrDeleteAppRequest request, MethodCallContext context)
            {
                return _tryRepairAppHandler(request, context);
            }
            public Task<TryRepairOrDeleteAppResponse> TryDeleteApp(TryRepairOrDeleteAppRequest request, MethodCallContext context)
            {
                return _tryDeleteAppHandler(request, context);
            }
            /// <summary>
            /// Takes GetAppInfoRequest, the same request type as GetAppInfo, but uses a separate
            /// handler.
            /// </summary>
            public Task<DefaultCustomLocationValueResponse> GetDefaultCustomLocationValue(GetAppInfoRequest request, MethodCallContext context)
            {
                return _getDefaultCustomLocationValueHandler(request, context);
            }
        }

        /// <summary>
        /// Single-object form: T must implement all fifteen per-method interfaces of the app
        /// management service.
        /// </summary>
        public sealed class AppManagementServiceImpl<T> : IAppManagementServiceImpl where T : AppManagementService.IGetAppListImpl, AppManagementService.IGetAppInfoImpl, AppManagementService.IChangeAppLocationImpl, AppManagementService.IAddCustomLocationImpl, AppManagementService.IModifyCustomLocationImpl, AppManagementService.IDeleteCustomLocationImpl, AppManagementService.ISetLaunchOnStartupImpl, AppManagementService.ISetIsInMyAppsImpl, AppManagementService.ISetFavoriteImpl, AppManagementService.IRepairAppImpl, AppManagementService.IDeleteAppImpl, AppManagementService.IOpenAppInfoImpl, AppManagementService.ITryRepairAppImpl, AppManagementService.ITryDeleteAppImpl, AppManagementService.IGetDefaultCustomLocationValueImpl
        {
            private readonly T _impl;
            public AppManagementServiceImpl(T impl)
            {
                _impl = impl;
            }

            /// <summary>
            /// GetAppList goes to T's IGetAppListImpl member together with the caller's channel.
            /// </summary>
            public Task GetAppList(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<GetAppListResponse> responseStream, MethodCallContext context)
            {
                return _impl.GetAppList(request, responseStream, context);
            }
            public Task<AppOperationResponse> GetAppInfo(GetAppInfoRequest request, MethodCallContext context)
            {
                return _impl.GetAppInfo(request, context);
            }
            public Task<AppOperationResponse> ChangeAppLocation(ChangeAppLocationRequest request, MethodCallContext context)
            {
                return _impl.ChangeAppLocation(request, context);
            }
            public Task<AppOperationResponse> AddCustomLocation(AddCustomLocationRequest request, MethodCallContext context)
            {
                return _impl.AddCustomLocation(request, context);
            }
            public Task<AppOperationResponse> ModifyCustomLocation(ModifyCustomLocationRequest request, MethodCallContext context)
            {
                return _impl.ModifyCustomLocation(request, context);
            }
            public Task<AppOperationResponse> DeleteCustomLocation(DeleteCustomLocationRequest request, MethodCallContext context)
            {
                return _impl.DeleteCustomLocation(request, context);
            }
            public Task<AppOperationResponse> SetLaunchOnStartup(SetLaunchOnStartupRequest request, MethodCallContext context)
            {
                return _impl.SetLaunchOnStartup(request, context);
            }
            public Task<AppOperationResponse> SetIsInMyApps(SetIsInMyAppsRequest request, MethodCallContext context)
            {
                return _impl.SetIsInMyApps(request, context);
            }
            public Task<AppOperationResponse> SetFavorite(SetFavoriteRequest request, MethodCallContext context)
            {
                return _impl.SetFavorite(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> RepairApp(RepairAppRequest request, MethodCallContext context)
            {
                return _impl.RepairApp(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> DeleteApp(DeleteAppRequest request, MethodCallContext context)
            {
                return _impl.DeleteApp(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenAppInfo(OpenAppInfoRequest request, MethodCallContext context)
            {
                return _impl.OpenAppInfo(request, context);
            }
            public Task<TryRepairOrDeleteAppResponse> TryRepairApp(TryRepairOrDeleteAppRequest request, MethodCallContext context)
            {
                return _impl.TryRepairApp(request, context);
            }
            public Task<TryRepairOrDeleteAppResponse> TryDeleteApp(TryRepairOrDeleteAppRequest request, MethodCallContext context)
            {
                return _impl.TryDeleteApp(request, context);
            }
            public Task<DefaultCustomLocationValueResponse> GetDefaultCustomLocationValue(GetAppInfoRequest request, MethodCallContext context)
            {
                return _impl.GetDefaultCustomLocationValue(request, context);
            }
        }

        /// <summary>
        /// Binder for brarivan.SecondaryLoginService, which has four unary methods.
        /// </summary>
        private sealed class SecondaryLoginServiceBinder
        {
            private readonly ISecondaryLoginServiceImpl _impl;
            public SecondaryLoginServiceBinder(ISecondaryLoginServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                return builder.WithProvidedService("brarivan.SecondaryLoginService", Bind);
            }

            /// <summary>
            /// All four methods are unary; none of them streams.
            /// </summary>
            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // GetSecondaryLogins takes Empty and returns one GetSecondaryLoginsResponse.
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, GetSecondaryLoginsResponse>("GetSecondaryLogins", _impl.GetSecondaryLogins);
                builder = builder.WithUnaryMethod<EditSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty>("EditSecondaryLogin", _impl.EditSecondaryLogin);
                builder = builder.WithUnaryMethod<DeleteSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty>("DeleteSecondaryLogin", _impl.DeleteSecondaryLogin);
                // Apart from GetSecondaryLogins, LaunchAppAs is the only method of this service
                // whose response is not Empty.
                builder = builder.WithUnaryMethod<LaunchAppAsRequest, LaunchAppAsResponse>("LaunchAppAs", _impl.LaunchAppAs);
                return builder;
            }
        }

        /// <summary>
        /// Four handler fields, each with a distinct delegate type, so the constructor's argument
        /// order is checked by the compiler.
        /// </summary>
        public sealed class SecondaryLoginServiceImpl : ISecondaryLoginServiceImpl
        {
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, GetSecondaryLoginsResponse> _getSecondaryLoginsHandler;
            private readonly UnaryMethodHandler<EditSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty> _editSecondaryLoginHandler;
            private readonly UnaryMethodHandler<DeleteSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty> _deleteSecondaryLoginHandler;
            private readonly UnaryMethodHandler<LaunchAppAsRequest, LaunchAppAsResponse> _launchAppAsHandler;
            public SecondaryLoginServiceImpl(UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, GetSecondaryLoginsResponse> getSecondaryLoginsHandler, UnaryMethodHandler<EditSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty> editSecondaryLoginHandler, UnaryMethodHandler<DeleteSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty> deleteSecondaryLoginHandler, UnaryMethodHandler<LaunchAppAsRequest, LaunchAppAsResponse> launchAppAsHandler)
            {
                _getSecondaryLoginsHandler = getSecondaryLoginsHandler;
                _editSecondaryLoginHandler = editSecondaryLoginHandler;
                _deleteSecondaryLoginHandler = deleteSecondaryLoginHandler;
                _launchAppAsHandler = launchAppAsHandler;
            }

            public Task<GetSecondaryLoginsResponse> GetSecondaryLogins(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _getSecondaryLoginsHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> EditSecondaryLogin(EditSecondaryLoginRequest request, MethodCallContext context)
            {
                return _editSecondaryLoginHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> DeleteSecondaryLogin(DeleteSecondaryLoginRequest request, MethodCallContext context)
            {
                return _deleteSecondaryLoginHandler(request, context);
            }
            /// <summary>
            /// LaunchAppAs forwards to its handler, and the LaunchAppAsResponse comes back
            /// untouched.
            /// </summary>
            public Task<LaunchAppAsResponse> LaunchAppAs(LaunchAppAsRequest request, MethodCallContext context)
            {
                return _launchAppAsHandler(request, context);
            }
        }

        /// <summary>
        /// Generic form that needs T to implement all four secondary-login method interfaces.
        /// </summary>
        public sealed class SecondaryLoginServiceImpl<T> : ISecondaryLoginServiceImpl where T : SecondaryLoginService.IGetSecondaryLoginsImpl, SecondaryLoginService.IEditSecondaryLoginImpl, SecondaryLoginService.IDeleteSecondaryLoginImpl, SecondaryLoginService.ILaunchAppAsImpl
        {
            private readonly T _impl;
            public SecondaryLoginServiceImpl(T impl)
            {
                _impl = impl;
            }

            public Task<GetSecondaryLoginsResponse> GetSecondaryLogins(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.GetSecondaryLogins(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> EditSecondaryLogin(EditSecondaryLoginRequest request, MethodCallContext context)
            {
                return _impl.EditSecondaryLogin(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> DeleteSecondaryLogin(DeleteSecondaryLoginRequest request, MethodCallContext context)
            {
                return _impl.DeleteSecondaryLogin(request, context);
            }
            public Task<LaunchAppAsResponse> LaunchAppAs(LaunchAppAsRequest request, MethodCallContext context)
            {
                return _impl.LaunchAppAs(request, context);
            }
        }

        /// <summary>
        /// Binder for brarivan.WebAppAuthenticationService, which has the single unary method
        /// GetAuthenticatedUri.
        /// </summary>
        private sealed class WebAppAuthenticationServiceBinder
        {
            private readonly IWebAppAuthenticationServiceImpl _impl;
            public WebAppAuthenticationServiceBinder(IWebAppAuthenticationServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                return builder.WithProvidedService("brarivan.WebAppAuthenticationService", Bind);
            }

            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // GetAuthenticatedUri maps GetAuthenticatedUriRequest to
                // GetAuthenticatedUriResponse.
                builder = builder.WithUnaryMethod<GetAuthenticatedUriRequest, GetAuthenticatedUriResponse>("GetAuthenticatedUri", _impl.GetAuthenticatedUri);
                return builder;
            }
        }

        /// <summary>
        /// Delegate-backed form with one handler.
        /// </summary>
        public sealed class WebAppAuthenticationServiceImpl : IWebAppAuthenticationServiceImpl
        {
            private readonly UnaryMethodHandler<GetAuthenticatedUriRequest, GetAuthenticatedUriResponse> _getAuthenticatedUriHandler;
            public WebAppAuthenticationServiceImpl(UnaryMethodHandler<GetAuthenticatedUriRequest, GetAuthenticatedUriResponse> getAuthenticatedUriHandler)
            {
                _getAuthenticatedUriHandler = getAuthenticatedUriHandler;
            }

            /// <summary>
            /// Returns the handler's Task directly; no exception is caught here.
            /// </summary>
            public Task<GetAuthenticatedUriResponse> GetAuthenticatedUri(GetAuthenticatedUriRequest request, MethodCallContext context)
            {
                return _getAuthenticatedUriHandler(request, context);
            }
        }

        /// <summary>
        /// Generic form constrained to IGetAuthenticatedUriImpl.
        /// </summary>
        public sealed class WebAppAuthenticationServiceImpl<T> : IWebAppAuthenticationServiceImpl where T : WebAppAuthenticationService.IGetAuthenticatedUriImpl
        {
            private readonly T _impl;
            public WebAppAuthenticationServiceImpl(T impl)
            {
                _impl = impl;
            }

            public Task<GetAuthenticatedUriResponse> GetAuthenticatedUri(GetAuthenticatedUriRequest request, MethodCallContext context)
            {
                return _impl.GetAuthenticatedUri(request, context);
            }
        }

        /// <summary>
        /// Binder for brarivan.ToolbarUIFeedbackService, the largest provided service, with
        /// twenty-five methods.
        /// </summary>
        private sealed class ToolbarUIFeedbackServiceBinder
        {
            private readonly IToolbarUIFeedbackServiceImpl _impl;
            public ToolbarUIFeedbackServiceBinder(IToolbarUIFeedbackServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                return builder.WithProvidedService("brarivan.ToolbarUIFeedbackService", Bind);
            }

            /// <summary>
            /// Twenty-five registrations: twenty-one unary and four server streaming (restart
            /// required, shutdown, toolbar state and app last login). Many unary calls share
            /// signatures, so for them the name string is the only distinction.
            /// </summary>
            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // Nine methods take and return Empty: SendLogs through OpenConnectivitySettings,
                // plus ShowMainWindow, ExpireSession and PerformSessionCutOff further down. Any
                // two of their delegates can be exchanged without a compile error.
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>("SendLogs", _impl.SendLogs);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>("OpenLogsFolder", _impl.OpenLogsFolder);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>("OpenContactInformation", _impl.OpenContactInformation);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>("OpenSupportMaterial", _impl.OpenSupportMaterial);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>("OpenSupportChat", _impl.OpenSupportChat);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>("OpenConnectivitySettings", _impl.OpenConnectivitySettings);
                // RestartToolbar returns ExitToolbarResult, the same type as ExitToolbar,
                // BeginExitToolbar and BeginRestartToolbar further down.
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult>("RestartToolbar", _impl.RestartToolbar);
                // SetAutoStartMode and GetAutoStartMode on the next line use AutoStartMode in
                // opposite directions: it is the setter's request and the getter's response.
                builder = builder.WithUnaryMethod<AutoStartMode, Google.Protobuf.WellKnownTypes.Empty>("SetAutoStartMode", _impl.SetAutoStartMode);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, AutoStartMode>("GetAutoStartMode", _impl.GetAutoStartMode);
                // TryOpenChangePasswordSite and TryOpenSetSecurityQuestionSite share the Empty to
                // UiOperationResult signature.
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, UiOperationResult>("TryOpenChangePasswordSite", _impl.TryOpenChangePasswordSite);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, UiOperationResult>("TryOpenSetSecurityQuestionSite", _impl.TryOpenSetSecurityQuestionSite);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>("ShowMainWindow", _impl.ShowMainWindow);
                // ExitToolbar returns an ExitToolbarResult rather than Empty, like the other three
                // exit and restart calls.
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult>("ExitToolbar", _impl.ExitToolbar);
                // SendLogsWithoutUi is the variant with an input, SendLogsRequest, and its own
                // SendLogsWithoutUiResponse, unlike SendLogs, which takes and returns Empty.
                builder = builder.WithUnaryMethod<SendLogsRequest, SendLogsWithoutUiResponse>("SendLogsWithoutUi", _impl.SendLogsWithoutUi);
                // ToolbarRestartRequiredStream streams NewAvailableToolbarVersionResponse messages
                // for an Empty request.
                builder = builder.WithServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, NewAvailableToolbarVersionResponse>("ToolbarRestartRequiredStream", _impl.ToolbarRestartRequiredStream);
                // ToolbarShutdownStream streams ToolbarShutdownResponse messages; like every
                // streaming registration, it needs a delegate that also takes the response
                // channel.
                builder = builder.WithServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, ToolbarShutdownResponse>("ToolbarShutdownStream", _impl.ToolbarShutdownStream);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, LastLoginInfo>("GetLastLoginInfo", _impl.GetLastLoginInfo);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>("ExpireSession", _impl.ExpireSession);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>("PerformSessionCutOff", _impl.PerformSessionCutOff);
                // ToolbarStateStream and AppLastLoginStream on the next line are the other two
                // streaming methods, carrying ToolbarStateChangedEvent and AppLastLoginInfo.
                builder = builder.WithServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, ToolbarStateChangedEvent>("ToolbarStateStream", _impl.ToolbarStateStream);
                builder = builder.WithServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, AppLastLoginInfo>("AppLastLoginStream", _impl.AppLastLoginStream);
                // BeginExitToolbar and BeginRestartToolbar have the same Empty to
                // ExitToolbarResult signature as ExitToolbar and RestartToolbar, so each of the
                // four names must point at its intended delegate.
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult>("BeginExitToolbar", _impl.BeginExitToolbar);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult>("BeginRestartToolbar", _impl.BeginRestartToolbar);
                // GetOperationsAvailabilityStatus returns OperationsAvailabilityStatusResponse for
                // an Empty request.
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, OperationsAvailabilityStatusResponse>("GetOperationsAvailabilityStatus", _impl.GetOperationsAvailabilityStatus);
                // ShowToolbarRestartStateDialog is registered last. It is one of three methods
                // here whose request is not Empty; the others are SetAutoStartMode and
                // SendLogsWithoutUi.
                builder = builder.WithUnaryMethod<ShowToolbarRestartStateDialogRequest, ShowToolbarRestartStateDialogResponse>("ShowToolbarRestartStateDialog", _impl.ShowToolbarRestartStateDialog);
                return builder;
            }
        }

        /// <summary>
        /// Twenty-five handler fields in registration order. Nine share the Empty to Empty delegate
        /// type, four the Empty to ExitToolbarResult type and two the Empty to UiOperationResult
        /// type. A misplaced argument within those groups compiles and routes calls to the wrong
        /// handler.
        /// </summary>
        public sealed class ToolbarUIFeedbackServiceImpl : IToolbarUIFeedbackServiceImpl
        {
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> _sendLogsHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> _openLogsFolderHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> _openContactInformationHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> _openSupportMaterialHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> _openSupportChatHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> _openConnectivitySettingsHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult> _restartToolbarHandler;
            private readonly UnaryMethodHandler<AutoStartMode, Google.Protobuf.WellKnownTypes.Empty> _setAutoStartModeHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, AutoStartMode> _getAutoStartModeHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, UiOperationResult> _tryOpenChangePasswordSiteHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, UiOperationResult> _tryOpenSetSecurityQuestionSiteHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> _showMainWindowHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult> _exitToolbarHandler;
            private readonly UnaryMethodHandler<SendLogsRequest, SendLogsWithoutUiResponse> _sendLogsWithoutUiHandler;
            private readonly ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, NewAvailableToolbarVersionResponse> _toolbarRestartRequiredStreamHandler;
            private readonly ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ToolbarShutdownResponse> _toolbarShutdownStreamHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, LastLoginInfo> _getLastLoginInfoHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> _expireSessionHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> _performSessionCutOffHandler;
            private readonly ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ToolbarStateChangedEvent> _toolbarStateStreamHandler;
            private readonly ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, AppLastLoginInfo> _appLastLoginStreamHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult> _beginExitToolbarHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult> _beginRestartToolbarHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, OperationsAvailabilityStatusResponse> _getOperationsAvailabilityStatusHandler;
            private readonly UnaryMethodHandler<ShowToolbarRestartStateDialogRequest, ShowToolbarRestartStateDialogResponse> _showToolbarRestartStateDialogHandler;
            /// <summary>
            /// Twenty-five positional parameters; with so many sharing delegate types, named
            /// arguments at the call site keep each handler matched to its method.
            /// </summary>
            public ToolbarUIFeedbackServiceImpl(UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> sendLogsHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> openLogsFolderHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> openContactInformationHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> openSupportMaterialHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> openSupportChatHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> openConnectivitySettingsHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult> restartToolbarHandler, UnaryMethodHandler<AutoStartMode, Google.Protobuf.WellKnownTypes.Empty> setAutoStartModeHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, AutoStartMode> getAutoStartModeHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, UiOperationResult> tryOpenChangePasswordSiteHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, UiOperationResult> tryOpenSetSecurityQuestionSiteHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> showMainWindowHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult> exitToolbarHandler, UnaryMethodHandler<SendLogsRequest, SendLogsWithoutUiResponse> sendLogsWithoutUiHandler, ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, NewAvailableToolbarVersionResponse> toolbarRestartRequiredStreamHandler, ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ToolbarShutdownResponse> toolbarShutdownStreamHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, LastLoginInfo> getLastLoginInfoHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> expireSessionHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> performSessionCutOffHandler, ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ToolbarStateChangedEvent> toolbarStateStreamHandler, ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, AppLastLoginInfo> appLastLoginStreamHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult> beginExitToolbarHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, ExitToolbarResult> beginRestartToolbarHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, OperationsAvailabilityStatusResponse> getOperationsAvailabilityStatusHandler, UnaryMethodHandler<ShowToolbarRestartStateDialogRequest, ShowToolbarRestartStateDialogResponse> showToolbarRestartStateDialogHandler)
            {
                _sendLogsHandler = sendLogsHandler;
                _openLogsFolderHandler = openLogsFolderHandler;
                _openContactInformationHandler = openContactInformationHandler;
                _openSupportMaterialHandler = openSupportMaterialHandler;
                _openSupportChatHandler = openSupportChatHandler;
                _openConnectivitySettingsHandler = openConnectivitySettingsHandler;
                _restartToolbarHandler = restartToolbarHandler;
                _setAutoStartModeHandler = setAutoStartModeHandler;
                _getAutoStartModeHandler = getAutoStartModeHandler;
                _tryOpenChangePasswordSiteHandler = tryOpenChangePasswordSiteHandler;
                _tryOpenSetSecurityQuestionSiteHandler = tryOpenSetSecurityQuestionSiteHandler;
                _showMainWindowHandler = showMainWindowHandler;
                _exitToolbarHandler = exitToolbarHandler;
                _sendLogsWithoutUiHandler = sendLogsWithoutUiHandler;
                _toolbarRestartRequiredStreamHandler = toolbarRestartRequiredStreamHandler;
                _toolbarShutdownStreamHandler = toolbarShutdownStreamHandler;
                _getLastLoginInfoHandler = getLastLoginInfoHandler;
                _expireSessionHandler = expireSessionHandler;
                _performSessionCutOffHandler = performSessionCutOffHandler;
                _toolbarStateStreamHandler = toolbarStateStreamHandler;
                _appLastLoginStreamHandler = appLastLoginStreamHandler;
                _beginExitToolbarHandler = beginExitToolbarHandler;
                _beginRestartToolbarHandler = beginRestartToolbarHandler;
                _getOperationsAvailabilityStatusHandler = getOperationsAvailabilityStatusHandler;
                _showToolbarRestartStateDialogHandler = showToolbarRestartStateDialogHandler;
            }

            /// <summary>
            /// Each unary forward below invokes its field with the request and context and returns
            /// that Task. A null field throws NullReferenceException only for its own method,
            /// leaving the others usable.
            /// </summary>
            public Task<Google.Protobuf.WellKnownTypes.Empty> SendLogs(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _sendLogsHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenLogsFolder(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _openLogsFolderHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenContactInformation(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _openContactInformationHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenSupportMaterial(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _openSupportMaterialHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenSupportChat(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _openSupportChatHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenConnectivitySettings(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _openConnectivitySettingsHandler(request, context);
            }
            /// <summary>
            /// RestartToolbar and ExitToolbar forward to different fields despite identical
            /// signatures.
            /// </summary>
            public Task<ExitToolbarResult> RestartToolbar(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _restartToolbarHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> SetAutoStartMode(AutoStartMode request, MethodCallContext context)
            {
                return _setAutoStartModeHandler(request, context);
            }
            public Task<AutoStartMode> GetAutoStartMode(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _getAutoStartModeHandler(request, context);
            }
            public Task<UiOperationResult> TryOpenChangePasswordSite(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _tryOpenChangePasswordSiteHandler(request, context);
            }
            public Task<UiOperationResult> TryOpenSetSecurityQuestionSite(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _tryOpenSetSecurityQuestionSiteHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ShowMainWindow(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _showMainWindowHandler(request, context);
            }
            public Task<ExitToolbarResult> ExitToolbar(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _exitToolbarHandler(request, context);
            }
            public Task<SendLogsWithoutUiResponse> SendLogsWithoutUi(SendLogsRequest request, MethodCallContext context)
            {
                return _sendLogsWithoutUiHandler(request, context);
            }
            /// <summary>
            /// Each streaming forward in this class passes the channel through, and the handler's
            /// Task is returned unchanged.
            /// </summary>
            public Task ToolbarRestartRequiredStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<NewAvailableToolbarVersionResponse> responseStream, MethodCallContext context)
            {
                return _toolbarRestartRequiredStreamHandler(request, responseStream, context);
            }
            public Task ToolbarShutdownStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<ToolbarShutdownResponse> responseStream, MethodCallContext context)
            {
                return _toolbarShutdownStreamHandler(request, responseStream, context);
            }
            public Task<LastLoginInfo> GetLastLoginInfo(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _getLastLoginInfoHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ExpireSession(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _expireSessionHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> PerformSessionCutOff(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _performSessionCutOffHandler(request, context);
            }
            public Task ToolbarStateStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<ToolbarStateChangedEvent> responseStream, MethodCallContext context)
            {
                return _toolbarStateStreamHandler(request, responseStream, context);
            }
            public Task AppLastLoginStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<AppLastLoginInfo> responseStream, MethodCallContext context)
            {
                return _appLastLoginStreamHandler(request, responseStream, context);
            }
            public Task<ExitToolbarResult> BeginExitToolbar(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _beginExitToolbarHandler(request, context);
            }
            public Task<ExitToolbarResult> BeginRestartToolbar(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _beginRestartToolbarHandler(request, context);
            }
            public Task<OperationsAvailabilityStatusResponse> GetOperationsAvailabilityStatus(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _getOperationsAvailabilityStatusHandler(request, context);
            }
            /// <summary>
            /// Last forward of the class; its request type, ShowToolbarRestartStateDialogRequest,
            /// is distinct, so its handler cannot be confused with another at construction.
            /// </summary>
            public Task<ShowToolbarRestartStateDialogResponse> ShowToolbarRestartStateDialog(ShowToolbarRestartStateDialogRequest request, MethodCallContext context)
            {
                return _showToolbarRestartStateDialogHandler(request, context);
            }
        }

        /// <summary>
        /// Single-object form requiring T to implement all twenty-five per-method interfaces. Each
        /// interface member carries its method's own name, so here the compiler checks which code
        /// serves which name, unlike with same-typed delegates.
        /// </summary>
        public sealed class ToolbarUIFeedbackServiceImpl<T> : IToolbarUIFeedbackServiceImpl where T : ToolbarUIFeedbackService.ISendLogsImpl, ToolbarUIFeedbackService.IOpenLogsFolderImpl, ToolbarUIFeedbackService.IOpenContactInformationImpl, ToolbarUIFeedbackService.IOpenSupportMaterialImpl, ToolbarUIFeedbackService.IOpenSupportChatImpl, ToolbarUIFeedbackService.IOpenConnectivitySettingsImpl, ToolbarUIFeedbackService.IRestartToolbarImpl, ToolbarUIFeedbackService.ISetAutoStartModeImpl, ToolbarUIFeedbackService.IGetAutoStartModeImpl, ToolbarUIFeedbackService.ITryOpenChangePasswordSiteImpl, ToolbarUIFeedbackService.ITryOpenSetSecurityQuestionSiteImpl, ToolbarUIFeedbackService.IShowMainWindowImpl, ToolbarUIFeedbackService.IExitToolbarImpl, ToolbarUIFeedbackService.ISendLogsWithoutUiImpl, ToolbarUIFeedbackService.IToolbarRestartRequiredStreamImpl, ToolbarUIFeedbackService.IToolbarShutdownStreamImpl, ToolbarUIFeedbackService.IGetLastLoginInfoImpl, ToolbarUIFeedbackService.IExpireSessionImpl, ToolbarUIFeedbackService.IPerformSessionCutOffImpl, ToolbarUIFeedbackService.IToolbarStateStreamImpl, ToolbarUIFeedbackService.IAppLastLoginStreamImpl, ToolbarUIFeedbackService.IBeginExitToolbarImpl, ToolbarUIFeedbackService.IBeginRestartToolbarImpl, ToolbarUIFeedbackService.IGetOperationsAvailabilityStatusImpl, ToolbarUIFeedbackService.IShowToolbarRestartStateDialogImpl
        {
            private readonly T _impl;
            public ToolbarUIFeedbackServiceImpl(T impl)
            {
                _impl = impl;
            }

            public Task<Google.Protobuf.WellKnownTypes.Empty> SendLogs(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.SendLogs(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenLogsFolder(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.OpenLogsFolder(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenContactInformation(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.OpenContactInformation(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenSupportMaterial(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.OpenSupportMaterial(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenSupportChat(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.OpenSupportChat(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> OpenConnectivitySettings(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.OpenConnectivitySettings(request, context);
            }
            public Task<ExitToolbarResult> RestartToolbar(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.RestartToolbar(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> SetAutoStartMode(AutoStartMode request, MethodCallContext context)
            {
                return _impl.SetAutoStartMode(request, context);
            }
            public Task<AutoStartMode> GetAutoStartMode(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.GetAutoStartMode(request, context);
            }
            public Task<UiOperationResult> TryOpenChangePasswordSite(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.TryOpenChangePasswordSite(request, context);
            }
            public Task<UiOperationResult> TryOpenSetSecurityQuestionSite(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.TryOpenSetSecurityQuestionSite(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ShowMainWindow(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.ShowMainWindow(request, context);
            }
            public Task<ExitToolbarResult> ExitToolbar(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.ExitToolbar(request, context);
            }
            public Task<SendLogsWithoutUiResponse> SendLogsWithoutUi(SendLogsRequest request, MethodCallContext context)
            {
                return _impl.SendLogsWithoutUi(request, context);
            }
            /// <summary>
            /// T writes its messages to the same channel the caller supplied.
            /// </summary>
            public Task ToolbarRestartRequiredStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<NewAvailableToolbarVersionResponse> responseStream, MethodCallContext context)
            {
                return _impl.ToolbarRestartRequiredStream(request, responseStream, context);
            }
            public Task ToolbarShutdownStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<ToolbarShutdownResponse> responseStream, MethodCallContext context)
            {
                return _impl.ToolbarShutdownStream(request, responseStream, context);
            }
            public Task<LastLoginInfo> GetLastLoginInfo(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.GetLastLoginInfo(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ExpireSession(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.ExpireSession(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> PerformSessionCutOff(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.PerformSessionCutOff(request, context);
            }
            public Task ToolbarStateStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<ToolbarStateChangedEvent> responseStream, MethodCallContext context)
            {
                return _impl.ToolbarStateStream(request, responseStream, context);
            }
            public Task AppLastLoginStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<AppLastLoginInfo> responseStream, MethodCallContext context)
            {
                return _impl.AppLastLoginStream(request, responseStream, context);
            }
            public Task<ExitToolbarResult> BeginExitToolbar(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.BeginExitToolbar(request, context);
            }
            public Task<ExitToolbarResult> BeginRestartToolbar(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.BeginRestartToolbar(request, context);
            }
            public Task<OperationsAvailabilityStatusResponse> GetOperationsAvailabilityStatus(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.GetOperationsAvailabilityStatus(request, context);
            }
            public Task<ShowToolbarRestartStateDialogResponse> ShowToolbarRestartStateDialog(ShowToolbarRestartStateDialogRequest request, MethodCallContext context)
            {
                return _impl.ShowToolbarRestartStateDialog(request, context);
            }
        }

        /// <summary>
        /// Binder for brarivan.AppTaggingService: seven methods, one of them streaming.
        /// </summary>
        private sealed class AppTaggingServiceBinder
        {
            private readonly IAppTaggingServiceImpl _impl;
            public AppTaggingServiceBinder(IAppTaggingServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                return builder.WithProvidedService("brarivan.AppTaggingService", Bind);
            }

            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // GetAppTags takes an AppInstanceIdentifier, while GetCurrentAppTags two lines
                // down takes Empty; both return AppTagsInfo.
                builder = builder.WithUnaryMethod<AppInstanceIdentifier, AppTagsInfo>("GetAppTags", _impl.GetAppTags);
                // ChangeAppTag takes ChangeAppTagRequest and ChangeCurrentAppTag takes
                // ChangeAppTagOperation; both reply with ChangeAppTagResponse.
                builder = builder.WithUnaryMethod<ChangeAppTagRequest, ChangeAppTagResponse>("ChangeAppTag", _impl.ChangeAppTag);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, AppTagsInfo>("GetCurrentAppTags", _impl.GetCurrentAppTags);
                builder = builder.WithUnaryMethod<ChangeAppTagOperation, ChangeAppTagResponse>("ChangeCurrentAppTag", _impl.ChangeCurrentAppTag);
                // GetAllAppsWithTag takes a SingleTag and GetAllAppTags takes Empty; both return
                // AppsWithTagsList.
                builder = builder.WithUnaryMethod<SingleTag, AppsWithTagsList>("GetAllAppsWithTag", _impl.GetAllAppsWithTag);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, AppsWithTagsList>("GetAllAppTags", _impl.GetAllAppTags);
                // TaggingEventStream is the only streaming method here; it writes TaggingEvent
                // messages for an Empty request.
                builder = builder.WithServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, TaggingEvent>("TaggingEventStream", _impl.TaggingEventStream);
                return builder;
            }
        }

        /// <summary>
        /// Seven handler fields with all-different delegate types, so the constructor's argument
        /// order is checked by the compiler.
        /// </summary>
        public sealed class AppTaggingServiceImpl : IAppTaggingServiceImpl
        {
            private readonly UnaryMethodHandler<AppInstanceIdentifier, AppTagsInfo> _getAppTagsHandler;
            private readonly UnaryMethodHandler<ChangeAppTagRequest, ChangeAppTagResponse> _changeAppTagHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, AppTagsInfo> _getCurrentAppTagsHandler;
            private readonly UnaryMethodHandler<ChangeAppTagOperation, ChangeAppTagResponse> _changeCurrentAppTagHandler;
            private readonly UnaryMethodHandler<SingleTag, AppsWithTagsList> _getAllAppsWithTagHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, AppsWithTagsList> _getAllAppTagsHandler;
            private readonly ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, TaggingEvent> _taggingEventStreamHandler;
            public AppTaggingServiceImpl(UnaryMethodHandler<AppInstanceIdentifier, AppTagsInfo> getAppTagsHandler, UnaryMethodHandler<ChangeAppTagRequest, ChangeAppTagResponse> changeAppTagHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, AppTagsInfo> getCurrentAppTagsHandler, UnaryMethodHandler<ChangeAppTagOperation, ChangeAppTagResponse> changeCurrentAppTagHandler, UnaryMethodHandler<SingleTag, AppsWithTagsList> getAllAppsWithTagHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, AppsWithTagsList> getAllAppTagsHandler, ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, TaggingEvent> taggingEventStreamHandler)
            {
                _getAppTagsHandler = getAppTagsHandler;
                _changeAppTagHandler = changeAppTagHandler;
                _getCurrentAppTagsHandler = getCurrentAppTagsHandler;
                _changeCurrentAppTagHandler = changeCurrentAppTagHandler;
                _getAllAppsWithTagHandler = getAllAppsWithTagHandler;
                _getAllAppTagsHandler = getAllAppTagsHandler;
                _taggingEventStreamHandler = taggingEventStreamHandler;
            }

            public Task<AppTagsInfo> GetAppTags(AppInstanceIdentifier request, MethodCallContext context)
            {
                return _getAppTagsHandler(request, context);
            }
            public Task<ChangeAppTagResponse> ChangeAppTag(ChangeAppTagRequest request, MethodCallContext context)
            {
                return _changeAppTagHandler(request, context);
            }
            public Task<AppTagsInfo> GetCurrentAppTags(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _getCurrentAppTagsHandler(request, context);
            }
            public Task<ChangeAppTagResponse> ChangeCurrentAppTag(ChangeAppTagOperation request, MethodCallContext context)
            {
                return _changeCurrentAppTagHandler(request, context);
            }
            public Task<AppsWithTagsList> GetAllAppsWithTag(SingleTag request, MethodCallContext context)
            {
                return _getAllAppsWithTagHandler(request, context);
            }
            public Task<AppsWithTagsList> GetAllAppTags(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _getAllAppTagsHandler(request, context);
            }
            /// <summary>
            /// Tagging events reach the caller through responseStream, written by the handler.
            /// </summary>
            public Task TaggingEventStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<TaggingEvent> responseStream, MethodCallContext context)
            {
                return _taggingEventStreamHandler(request, responseStream, context);
            }
        }

        /// <summary>
        /// Generic form; T must implement all seven tagging method interfaces.
        /// </summary>
        public sealed class AppTaggingServiceImpl<T> : IAppTaggingServiceImpl where T : AppTaggingService.IGetAppTagsImpl, AppTaggingService.IChangeAppTagImpl, AppTaggingService.IGetCurrentAppTagsImpl, AppTaggingService.IChangeCurrentAppTagImpl, AppTaggingService.IGetAllAppsWithTagImpl, AppTaggingService.IGetAllAppTagsImpl, AppTaggingService.ITaggingEventStreamImpl
        {
            private readonly T _impl;
            public AppTaggingServiceImpl(T impl)
            {
                _impl = impl;
            }

            public Task<AppTagsInfo> GetAppTags(AppInstanceIdentifier request, MethodCallContext context)
            {
                return _impl.GetAppTags(request, context);
            }
            public Task<ChangeAppTagResponse> ChangeAppTag(ChangeAppTagRequest request, MethodCallContext context)
            {
                return _impl.ChangeAppTag(request, context);
            }
            public Task<AppTagsInfo> GetCurrentAppTags(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.GetCurrentAppTags(request, context);
            }
            public Task<ChangeAppTagResponse> ChangeCurrentAppTag(ChangeAppTagOperation request, MethodCallContext context)
            {
                return _impl.ChangeCurrentAppTag(request, context);
            }
            public Task<AppsWithTagsList> GetAllAppsWithTag(SingleTag request, MethodCallContext context)
            {
                return _impl.GetAllAppsWithTag(request, context);
            }
            public Task<AppsWithTagsList> GetAllAppTags(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.GetAllAppTags(request, context);
            }
            public Task TaggingEventStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<TaggingEvent> responseStream, MethodCallContext context)
            {
                return _impl.TaggingEventStream(request, responseStream, context);
            }
        }

        /// <summary>
        /// Binder for brarivan.UtilitiesService, which has the single unary method MaskEmail.
        /// </summary>
        private sealed class UtilitiesServiceBinder
        {
            private readonly IUtilitiesServiceImpl _impl;
            public UtilitiesServiceBinder(IUtilitiesServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                return builder.WithProvidedService("brarivan.UtilitiesService", Bind);
            }

            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // MaskEmail maps MaskEmailRequest to MaskEmailResponse.
                builder = builder.WithUnaryMethod<MaskEmailRequest, MaskEmailResponse>("MaskEmail", _impl.MaskEmail);
                return builder;
            }
        }

        /// <summary>
        /// Delegate-backed form holding the one MaskEmail handler.
        /// </summary>
        public sealed class UtilitiesServiceImpl : IUtilitiesServiceImpl
        {
            private readonly UnaryMethodHandler<MaskEmailRequest, MaskEmailResponse> _maskEmailHandler;
            public UtilitiesServiceImpl(UnaryMethodHandler<MaskEmailRequest, MaskEmailResponse> maskEmailHandler)
            {
                _maskEmailHandler = maskEmailHandler;
            }

            /// <summary>
            /// No input is validated here; the request goes to the handler as received.
            /// </summary>
            public Task<MaskEmailResponse> MaskEmail(MaskEmailRequest request, MethodCallContext context)
            {
                return _maskEmailHandler(request, context);
            }
        }

        /// <summary>
        /// Generic form constrained to IMaskEmailImpl.
        /// </summary>
        public sealed class UtilitiesServiceImpl<T> : IUtilitiesServiceImpl where T : UtilitiesService.IMaskEmailImpl
        {
            private readonly T _impl;
            public UtilitiesServiceImpl(T impl)
            {
                _impl = impl;
            }

            public Task<MaskEmailResponse> MaskEmail(MaskEmailRequest request, MethodCallContext context)
            {
                return _impl.MaskEmail(request, context);
            }
        }

        /// <summary>
        /// Binder for brarivan.DebuggingService: one streaming and two unary methods.
        /// </summary>
        private sealed class DebuggingServiceBinder
        {
            private readonly IDebuggingServiceImpl _impl;
            public DebuggingServiceBinder(IDebuggingServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                return builder.WithProvidedService("brarivan.DebuggingService", Bind);
            }

            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // GetTimeStream is server streaming and, unlike most streams offered by this
                // client, takes a non-Empty request, TimeStreamRequest.
                builder = builder.WithServerStreamingMethod<TimeStreamRequest, TimeStreamResponse>("GetTimeStream", _impl.GetTimeStream);
                // BreakConnection takes and returns Empty.
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>("BreakConnection", _impl.BreakConnection);
                // SyncApps takes SyncAppsRequest and returns Empty.
                builder = builder.WithUnaryMethod<SyncAppsRequest, Google.Protobuf.WellKnownTypes.Empty>("SyncApps", _impl.SyncApps);
                return builder;
            }
        }

        /// <summary>
        /// Three handlers with distinct delegate types, so the argument order is checked by the
        /// compiler.
        /// </summary>
        public sealed class DebuggingServiceImpl : IDebuggingServiceImpl
        {
            private readonly ServerStreamingMethodHandler<TimeStreamRequest, TimeStreamResponse> _getTimeStreamHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> _breakConnectionHandler;
            private readonly UnaryMethodHandler<SyncAppsRequest, Google.Protobuf.WellKnownTypes.Empty> _syncAppsHandler;
            public DebuggingServiceImpl(ServerStreamingMethodHandler<TimeStreamRequest, TimeStreamResponse> getTimeStreamHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> breakConnectionHandler, UnaryMethodHandler<SyncAppsRequest, Google.Protobuf.WellKnownTypes.Empty> syncAppsHandler)
            {
                _getTimeStreamHandler = getTimeStreamHandler;
                _breakConnectionHandler = breakConnectionHandler;
                _syncAppsHandler = syncAppsHandler;
            }

            /// <summary>
            /// The time stream handler gets the TimeStreamRequest and the channel it writes
            /// TimeStreamResponse messages to.
            /// </summary>
            public Task GetTimeStream(TimeStreamRequest request, Plexus.Channels.IWritableChannel<TimeStreamResponse> responseStream, MethodCallContext context)
            {
                return _getTimeStreamHandler(request, responseStream, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> BreakConnection(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _breakConnectionHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> SyncApps(SyncAppsRequest request, MethodCallContext context)
            {
                return _syncAppsHandler(request, context);
            }
        }

        /// <summary>
        /// Generic form requiring all three debugging method interfaces.
        /// </summary>
        public sealed class DebuggingServiceImpl<T> : IDebuggingServiceImpl where T : DebuggingService.IGetTimeStreamImpl, DebuggingService.IBreakConnectionImpl, DebuggingService.ISyncAppsImpl
        {
            private readonly T _impl;
            public DebuggingServiceImpl(T impl)
            {
                _impl = impl;
            }

            public Task GetTimeStream(TimeStreamRequest request, Plexus.Channels.IWritableChannel<TimeStreamResponse> responseStream, MethodCallContext context)
            {
                return _impl.GetTimeStream(request, responseStream, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> BreakConnection(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.BreakConnection(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> SyncApps(SyncAppsRequest request, MethodCallContext context)
            {
                return _impl.SyncApps(request, context);
            }
        }

        /// <summary>
        /// Binder for brarivan.AnalyticService, which has two unary methods, both returning Empty.
        /// </summary>
        private sealed class AnalyticServiceBinder
        {
            private readonly IAnalyticServiceImpl _impl;
            public AnalyticServiceBinder(IAnalyticServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                return builder.WithProvidedService("brarivan.AnalyticService", Bind);
            }

            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // ReportCustomEvents takes CustomAnalyticsEvents and ReportFeatureUsageEvent on
                // the next line takes FeatureUsageEvent; the distinct request types keep their
                // delegates apart.
                builder = builder.WithUnaryMethod<CustomAnalyticsEvents, Google.Protobuf.WellKnownTypes.Empty>("ReportCustomEvents", _impl.ReportCustomEvents);
                builder = builder.WithUnaryMethod<FeatureUsageEvent, Google.Protobuf.WellKnownTypes.Empty>("ReportFeatureUsageEvent", _impl.ReportFeatureUsageEvent);
                return builder;
            }
        }

        /// <summary>
        /// Delegate-backed form of the two reporting methods.
        /// </summary>
        public sealed class AnalyticServiceImpl : IAnalyticServiceImpl
        {
            private readonly UnaryMethodHandler<CustomAnalyticsEvents, Google.Protobuf.WellKnownTypes.Empty> _reportCustomEventsHandler;
            private readonly UnaryMethodHandler<FeatureUsageEvent, Google.Protobuf.WellKnownTypes.Empty> _reportFeatureUsageEventHandler;
            /// <summary>
            /// The parameter types differ, so the two handlers cannot be passed in swapped order.
            /// </summary>
            public AnalyticServiceImpl(UnaryMethodHandler<CustomAnalyticsEvents, Google.Protobuf.WellKnownTypes.Empty> reportCustomEventsHandler, UnaryMethodHandler<FeatureUsageEvent, Google.Protobuf.WellKnownTypes.Empty> reportFeatureUsageEventHandler)
            {
                _reportCustomEventsHandler = reportCustomEventsHandler;
                _reportFeatureUsageEventHandler = reportFeatureUsageEventHandler;
            }

            public Task<Google.Protobuf.WellKnownTypes.Empty> ReportCustomEvents(CustomAnalyticsEvents request, MethodCallContext context)
            {
                return _reportCustomEventsHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ReportFeatureUsageEvent(FeatureUsageEvent request, MethodCallContext context)
            {
                return _reportFeatureUsageEventHandler(request, context);
            }
        }

        /// <summary>
        /// Generic form constrained to both analytic method interfaces.
        /// </summary>
        public sealed class AnalyticServiceImpl<T> : IAnalyticServiceImpl where T : AnalyticService.IReportCustomEventsImpl, AnalyticService.IReportFeatureUsageEventImpl
        {
            private readonly T _impl;
            public AnalyticServiceImpl(T impl)
            {
                _impl = impl;
            }

            public Task<Google.Protobuf.WellKnownTypes.Empty> ReportCustomEvents(CustomAnalyticsEvents request, MethodCallContext context)
            {
                return _impl.ReportCustomEvents(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.Empty> ReportFeatureUsageEvent(FeatureUsageEvent request, MethodCallContext context)
            {
                return _impl.ReportFeatureUsageEvent(request, context);
            }
        }

        /// <summary>
        /// Binder for the CitrixService definition: two unary methods and one stream, all answering
        /// with protobuf's BoolValue wrapper.
        /// </summary>
        private sealed class CitrixServiceBinder
        {
            private readonly ICitrixServiceImpl _impl;
            public CitrixServiceBinder(ICitrixServiceImpl impl)
            {
                _impl = impl;
            }
            public ClientOptionsBuilder Bind(ClientOptionsBuilder builder)
            {
                return builder.WithProvidedService("brarivan.CitrixService", Bind);
            }

            private ProvidedServiceDefinition.Builder Bind(ProvidedServiceDefinition.Builder builder)
            {
                // IsCitrixSession and IsConnected have the same Empty to BoolValue signature, so
                // only the name string separates them.
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue>("IsCitrixSession", _impl.IsCitrixSession);
                builder = builder.WithUnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue>("IsConnected", _impl.IsConnected);
                // IsConnectedStream streams BoolValue messages; it is the streaming counterpart of
                // the single reply from IsConnected.
                builder = builder.WithServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue>("IsConnectedStream", _impl.IsConnectedStream);
                return builder;
            }
        }

        /// <summary>
        /// Three handler fields, of which the first two share a delegate type.
        /// </summary>
        public sealed class CitrixServiceImpl : ICitrixServiceImpl
        {
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue> _isCitrixSessionHandler;
            private readonly UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue> _isConnectedHandler;
            private readonly ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue> _isConnectedStreamHandler;
            /// <summary>
            /// isCitrixSessionHandler and isConnectedHandler are both UnaryMethodHandler&lt;Empty,
            /// BoolValue&gt;, so swapping them at construction compiles and exchanges their
            /// answers.
            /// </summary>
            public CitrixServiceImpl(UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue> isCitrixSessionHandler, UnaryMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue> isConnectedHandler, ServerStreamingMethodHandler<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue> isConnectedStreamHandler)
            {
                _isCitrixSessionHandler = isCitrixSessionHandler;
                _isConnectedHandler = isConnectedHandler;
                _isConnectedStreamHandler = isConnectedStreamHandler;
            }

            public Task<Google.Protobuf.WellKnownTypes.BoolValue> IsCitrixSession(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _isCitrixSessionHandler(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.BoolValue> IsConnected(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _isConnectedHandler(request, context);
            }
            /// <summary>
            /// The stream handler writes BoolValue messages to responseStream, and its Task is
            /// returned unchanged.
            /// </summary>
            public Task IsConnectedStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<Google.Protobuf.WellKnownTypes.BoolValue> responseStream, MethodCallContext context)
            {
                return _isConnectedStreamHandler(request, responseStream, context);
            }
        }

        /// <summary>
        /// Generic form; each of the three methods comes from its own interface on T, so the
        /// pairing of name and code is checked by the compiler.
        /// </summary>
        public sealed class CitrixServiceImpl<T> : ICitrixServiceImpl where T : CitrixService.IIsCitrixSessionImpl, CitrixService.IIsConnectedImpl, CitrixService.IIsConnectedStreamImpl
        {
            private readonly T _impl;
            public CitrixServiceImpl(T impl)
            {
                _impl = impl;
            }

            public Task<Google.Protobuf.WellKnownTypes.BoolValue> IsCitrixSession(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.IsCitrixSession(request, context);
            }
            public Task<Google.Protobuf.WellKnownTypes.BoolValue> IsConnected(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context)
            {
                return _impl.IsConnected(request, context);
            }
            public Task IsConnectedStream(Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<Google.Protobuf.WellKnownTypes.BoolValue> responseStream, MethodCallContext context)
            {
                return _impl.IsConnectedStream(request, responseStream, context);
            }
        }

        /// <summary>
        /// The outgoing side of the client. Instead of implementing a service, a proxy turns each
        /// method call into a call on the invoker and names the remote method through a descriptor.
        /// This proxy has one unary method.
        /// </summary>
        public sealed class PandoraServiceProxy : IPandoraServiceProxy
        {
            /// <summary>
            /// The invoker handed in by ToolbarClient's constructor; every call of this proxy goes
            /// through it.
            /// </summary>
            private readonly IClientCallInvoker _callInvoker;
            public PandoraServiceProxy(IClientCallInvoker callInvoker)
            {
                _callInvoker = callInvoker;
            }

            /// <summary>
            /// Returns the call object from the invoker without awaiting it, so the caller chooses
            /// how to wait for or consume the Empty result.
            /// </summary>
            public IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> BringToFront(Google.Protobuf.WellKnownTypes.Empty request)
            {
                return _callInvoker.Call(Descriptor.BringToFrontMethod, request);
            }
            /// <summary>
            /// The type is written fully qualified; inside the class, the simple name Descriptor
            /// refers to this static field, which is what Descriptor.BringToFrontMethod above
            /// reads. Static field initialisers run before the field is first used, so its place
            /// below the method does not matter.
            /// </summary>
            public static Generated.BrariVan.Pandora.PandoraService.Descriptor Descriptor = Generated.BrariVan.Pandora.PandoraService.DefaultDescriptor;

        }

        /// <summary>
        /// Proxy whose two methods are both server streaming and take Empty.
        /// </summary>
        public sealed class AppLifecycleServiceProxy : IAppLifecycleServiceProxy
        {
            private readonly IClientCallInvoker _callInvoker;
            public AppLifecycleServiceProxy(IClientCallInvoker callInvoker)
            {
                _callInvoker = callInvoker;
            }

            /// <summary>
            /// Returns an IServerStreamingMethodCall rather than a unary call. Compared with the
            /// unary proxy call above, the only differing argument is the descriptor member, so the
            /// kind of call follows from the descriptor member passed.
            /// </summary>
            public IServerStreamingMethodCall<AppLifecycleEvent> GetLifecycleEventStream(Google.Protobuf.WellKnownTypes.Empty request)
            {
                return _callInvoker.Call(Descriptor.GetLifecycleEventStreamMethod, request);
            }
            /// <summary>
            /// Invocation events come from a separate Call from lifecycle events; each method makes
            /// its own call.
            /// </summary>
            public IServerStreamingMethodCall<InvocationEvent> GetInvocationEventStream(Google.Protobuf.WellKnownTypes.Empty request)
            {
                return _callInvoker.Call(Descriptor.GetInvocationEventStreamMethod, request);
            }
            /// <summary>
            /// Shared by every AppLifecycleServiceProxy instance and read on each call.
            /// </summary>
            public static Generated.Interop.AppLifecycleService.Descriptor Descriptor = Generated.Interop.AppLifecycleService.DefaultDescriptor;

        }

        /// <summary>
        /// Proxy with two Empty-request streams, one of AppMetadataChangedEvent and one of
        /// MetamodelChangedEvent.
        /// </summary>
        public sealed class AppMetadataServiceProxy : IAppMetadataServiceProxy
        {
            private readonly IClientCallInvoker _callInvoker;
            public AppMetadataServiceProxy(IClientCallInvoker callInvoker)
            {
                _callInvoker = callInvoker;
            }

            /// <summary>
            /// Each call reads the static Descriptor at call time to pick the remote method.
            /// </summary>
            public IServerStreamingMethodCall<AppMetadataChangedEvent> GetAppMetadataChangedEventStream(Google.Protobuf.WellKnownTypes.Empty request)
            {
                return _callInvoker.Call(Descriptor.GetAppMetadataChangedEventStreamMethod, request);
            }
            public IServerStreamingMethodCall<MetamodelChangedEvent> GetMetamodelChangedEventStream(Google.Protobuf.WellKnownTypes.Empty request)
            {
                return _callInvoker.Call(Descriptor.GetMetamodelChangedEventStreamMethod, request);
            }
            public static Generated.Interop.AppMetadataService.Descriptor Descriptor = Generated.Interop.AppMetadataService.DefaultDescriptor;

        }

        /// <summary>
        /// Proxy with one streaming and one unary method.
        /// </summary>
        public sealed class ContextLinkageServiceProxy : IContextLinkageServiceProxy
        {
            private readonly IClientCallInvoker _callInvoker;
            public ContextLinkageServiceProxy(IClientCallInvoker callInvoker)
            {
                _callInvoker = callInvoker;
            }

            /// <summary>
            /// AppJoinedContextStream streams AppJoinedContextEvent messages for an Empty request.
            /// </summary>
            public IServerStreamingMethodCall<AppJoinedContextEvent> AppJoinedContextStream(Google.Protobuf.WellKnownTypes.Empty request)
            {
                return _callInvoker.Call(Descriptor.AppJoinedContextStreamMethod, request);
            }
            /// <summary>
            /// RestoreContextsLinkage is the unary call here and the only one in this proxy that
            /// takes a dedicated request type.
            /// </summary>
            public IUnaryMethodCall<RestoreContextsLinkageResponse> RestoreContextsLinkage(RestoreContextsLinkageRequest request)
            {
                return _callInvoker.Call(Descriptor.RestoreContextsLinkageMethod, request);
            }
            public static Generated.Interop.ContextLinkageService.Descriptor Descriptor = Generated.Interop.ContextLinkageService.DefaultDescriptor;

        }

        /// <summary>
        /// Proxy with two unary calls, both taking dedicated request types.
        /// </summary>
        public sealed class AppRegistrationServiceProxy : IAppRegistrationServiceProxy
        {
            private readonly IClientCallInvoker _callInvoker;
            public AppRegistrationServiceProxy(IClientCallInvoker callInvoker)
            {
                _callInvoker = callInvoker;
            }

            /// <summary>
            /// RequestInstanceId yields a UniqueId. RegisterInstanceId below is a separate call
            /// with its own request and response types, and nothing here ties the two together.
            /// </summary>
            public IUnaryMethodCall<UniqueId> RequestInstanceId(RequestInstanceIdRequest request)
            {
                return _callInvoker.Call(Descriptor.RequestInstanceIdMethod, request);
            }
            /// <summary>
            /// Returns the unary call for RegisterInstanceId exactly as the invoker created it.
            /// </summary>
            public IUnaryMethodCall<RegisterInstanceIdResponse> RegisterInstanceId(RegisterInstanceIdRequest request)
            {
                return _callInvoker.Call(Descriptor.RegisterInstanceIdMethod, request);
            }
            public static Generated.Interop.AppRegistrationService.Descriptor Descriptor = Generated.Interop.AppRegistrationService.DefaultDescriptor;

        }

        /// <summary>
        /// Proxy with one stream and one unary call, both taking Empty.
        /// </summary>
        public sealed class AlertsDisplayServiceProxy : IAlertsDisplayServiceProxy
        {
            private readonly IClientCallInvoker _callInvoker;
            public AlertsDisplayServiceProxy(IClientCallInvoker callInvoker)
            {
                _callInvoker = callInvoker;
            }

            /// <summary>
            /// UnreadAlertsCount values arrive as a stream, so a caller consumes them over time
            /// rather than from one reply.
            /// </summary>
            public IServerStreamingMethodCall<UnreadAlertsCount> GetUnreadAlertsCountStream(Google.Protobuf.WellKnownTypes.Empty request)
            {
                return _callInvoker.Call(Descriptor.GetUnreadAlertsCountStreamMethod, request);
            }
            /// <summary>
            /// ShowAllAlerts returns a unary call whose result is Empty, so the result itself
            /// carries no data.
            /// </summary>
            public IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> ShowAllAlerts(Google.Protobuf.WellKnownTypes.Empty request)
            {
                return _callInvoker.Call(Descriptor.ShowAllAlertsMethod, request);
            }
            public static Generated.BrariVan.Alerts.AlertsDisplayService.Descriptor Descriptor = Generated.BrariVan.Alerts.AlertsDisplayService.DefaultDescriptor;

        }

        /// <summary>
        /// Single unary call, PrepareToShutdown. Its descriptor type lives in
        /// Generated.BrariVan, the same namespace as this client.
        /// </summary>
        public sealed class GracefulShutdownServiceProxy : IGracefulShutdownServiceProxy
        {
            /// <summary>
            /// Invoker for the single PrepareToShutdown call.
            /// </summary>
            private readonly IClientCallInvoker _callInvoker;
            public GracefulShutdownServiceProxy(IClientCallInvoker callInvoker)
            {
                _callInvoker = callInvoker;
            }

            /// <summary>
            /// The PrepareToShutdownResponse is reached through the returned call object rather
            /// than returned directly.
            /// </summary>
            public IUnaryMethodCall<PrepareToShutdownResponse> PrepareToShutdown(PrepareToShutdownRequest request)
            {
                return _callInvoker.Call(Descriptor.PrepareToShutdownMethod, request);
            }
            /// <summary>
            /// Static descriptor shared across instances; PrepareToShutdown reads it on each call.
            /// </summary>
            public static Generated.BrariVan.GracefulShutdownService.Descriptor Descriptor = Generated.BrariVan.GracefulShutdownService.DefaultDescriptor;

        }

        /// <summary>
        /// Single unary call, OpenArticle, whose reply is Empty. The descriptor type comes from
        /// Generated.BrariVan.Help.
        /// </summary>
        public sealed class AutobahnHelpServiceProxy : IAutobahnHelpServiceProxy
        {
            /// <summary>
            /// Invoker used by OpenArticle.
            /// </summary>
            private readonly IClientCallInvoker _callInvoker;
            public AutobahnHelpServiceProxy(IClientCallInvoker callInvoker)
            {
                _callInvoker = callInvoker;
            }

            /// <summary>
            /// Passes the OpenArticleRequest to the invoker unchanged and returns the call object
            /// without awaiting it.
            /// </summary>
            public IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> OpenArticle(OpenArticleRequest request)
            {
                return _callInvoker.Call(Descriptor.OpenArticleMethod, request);
            }
            /// <summary>
            /// Static descriptor shared across instances and read on each OpenArticle call.
            /// </summary>
            public static Generated.BrariVan.Help.AutobahnHelpService.Descriptor Descriptor = Generated.BrariVan.Help.AutobahnHelpService.DefaultDescriptor;

        }

    }

}
