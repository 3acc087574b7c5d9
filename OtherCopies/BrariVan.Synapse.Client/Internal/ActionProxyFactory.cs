/*
 * Builds request-response and streaming action proxies, either from complete ActionMetadata or
 * from an action reference plus message types that the type mapper turns into message references.
 * Every proxy is given the factory's serializer and mapper together with TimeService.Instance. The
 * strongly typed overloads wrap an untyped proxy in a typed one. CreateActionProxy<T> accepts any
 * proxy interface derived from IActionProxy<,> or IStreamingActionProxy<,>. For each such
 * interface it uses reflection, once, to build a delegate that calls the matching generic overload
 * and, for a derived interface, wraps the result in a generated type implementing it. These
 * delegates are cached per interface type.
 */
namespace BrariVan.Synapse.Client.Internal
{
    #region Using Directives

    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;

    using Common.Logging;

    using BrariVan.Synapse.Client.Protocol;
    using BrariVan.Synapse.Client.Serialization;
    using BrariVan.Synapse.Model;

    #endregion

    /// <summary>
    /// This class provides a general implementation for creating proxies for Actions.
    /// </summary>
    [SuppressMessage(
        "Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Sink takes ownership."
        )]
    internal sealed class ActionProxyFactory : IActionProxyFactory
    {
        private readonly IMessageSerializer _messageSerializer;

        private readonly IMessageTypeMapper _messageTypeMapper;

        /// <summary>
        /// Keyed by the interface type requested from CreateActionProxy&lt;T&gt;, so the reflection
        /// and type generation in CreateDynamicProxyFactory run once per type; under a race
        /// GetOrAdd may build a delegate twice but keeps only one.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Func<IMessagingConnection, ApplicationInstanceReference, ActionReference, TimeSpan?, object>>
            _dynamicProxyFactoriesCache =
                new ConcurrentDictionary
                <Type, Func<IMessagingConnection, ApplicationInstanceReference, ActionReference, TimeSpan?, object>>();

        public ActionProxyFactory(IMessageSerializer messageSerializer, IMessageTypeMapper messageTypeMapper)
        {
            this._messageSerializer = messageSerializer;
            this._messageTypeMapper = messageTypeMapper;
        }

        #region Constants and Fields

        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Defines reference for <see cref="CreateActionProxy{TInputMessage,TOutputMessage}"/> method.
        /// </summary>
        private static readonly MethodInfo CreateActionProxyMethodInfo =
            ReflectionHelper.GetGenericMethodDefinition<ActionProxyFactory, IActionProxy<object, object>>(
                factory =>
                factory.CreateActionProxy<object, object>(
                    null, null, null /* action */, System.TimeSpan.Zero /* defaultTimeout */));

        /// <summary>
        /// Defines reference for <see cref="CreateStreamingActionProxy{TInputMessage,TOutputMessage}"/> method.
        /// </summary>
        private static readonly MethodInfo CreateStreamingActionProxyMethodInfo =
            ReflectionHelper.GetGenericMethodDefinition<ActionProxyFactory, IStreamingActionProxy<object, object>>(
                factory =>
                factory.CreateStreamingActionProxy<object, object>(
                    null, null, null /* action */, System.TimeSpan.Zero /* defaultTimeout */));

        #endregion

        /// <summary>
        /// The metadata must already describe a request-response action; passing RequestStreaming
        /// metadata throws ArgumentException before any proxy is created.
        /// </summary>
        public IActionProxy CreateActionProxy(
            IMessagingConnection messagingConnection,
            ApplicationInstanceReference host,
            ActionMetadata action,
            TimeSpan? defaultTimeout = null)
        {
            CheckActionKindInMetadata(action, ActionKind.RequestResponse);

            return new ActionProxy(
                messagingConnection, this._messageSerializer, this._messageTypeMapper, TimeService.Instance, host, action, defaultTimeout);
        }

        /// <summary>
        /// No kind check is needed here because the metadata is built from the target action and
        /// the references mapped from TInputMessage and TOutputMessage, with the kind fixed to
        /// RequestResponse.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Ignore")]
        public IActionProxy<TInputMessage, TOutputMessage> CreateActionProxy<TInputMessage, TOutputMessage>(
            IMessagingConnection messagingConnection,
            ApplicationInstanceReference host,
            ActionReference targetAction,
            TimeSpan? defaultTimeout = null)
        {
            // The mapping is repeated on every call; nothing here caches the references.
            var requestMessageReference = this._messageTypeMapper.Map(typeof(TInputMessage));
            var responseMessageReference = this._messageTypeMapper.Map(typeof(TOutputMessage));

            var actionProxy =
                new ActionProxy(
                    messagingConnection,
                    this._messageSerializer,
                    this._messageTypeMapper,
                    TimeService.Instance,
                    host,
                    new ActionMetadata(
                        targetAction, requestMessageReference, responseMessageReference, ActionKind.RequestResponse),
                    defaultTimeout);
            // The typed proxy wraps the untyped one, which does the actual work with the mapped
            // metadata.
            return new ActionProxy<TInputMessage, TOutputMessage>(actionProxy);
        }

        /// <summary>
        /// Streaming counterpart of the metadata overload; it requires RequestStreaming metadata
        /// and throws ArgumentException for any other kind.
        /// </summary>
        public IStreamingActionProxy CreateStreamingActionProxy(
            IMessagingConnection messagingConnection,
            ApplicationInstanceReference host,
            ActionMetadata action,
            TimeSpan? defaultTimeout = null)
        {
            CheckActionKindInMetadata(action, ActionKind.RequestStreaming);

            return new StreamingActionProxy(
                messagingConnection, this._messageSerializer, this._messageTypeMapper, TimeService.Instance, host, action, defaultTimeout);
        }

        /// <summary>
        /// Same steps as the typed request-response overload, except that the metadata kind is
        /// fixed to RequestStreaming and a streaming proxy is wrapped.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Ignore")]
        public IStreamingActionProxy<TInputMessage, TOutputMessage> CreateStreamingActionProxy<TInputMessage, TOutputMessage>(
            IMessagingConnection messagingConnection,
            ApplicationInstanceReference host,
            ActionReference targetAction,
            TimeSpan? defaultTimeout = null)
        {
            var requestMessageReference = this._messageTypeMapper.Map(typeof(TInputMessage));
            var responseMessageReference = this._messageTypeMapper.Map(typeof(TOutputMessage));

            var actionProxy =
                new StreamingActionProxy(
                    messagingConnection,
                    this._messageSerializer,
                    this._messageTypeMapper,
                    TimeService.Instance,
                    host,
                    new ActionMetadata(
                        targetAction, requestMessageReference, responseMessageReference, ActionKind.RequestStreaming),
                    defaultTimeout);
            return new StreamingActionProxy<TInputMessage, TOutputMessage>(actionProxy);
        }

	    /// <summary>
	    /// T must be an interface whose hierarchy includes IActionProxy&lt;,&gt; or
	    /// IStreamingActionProxy&lt;,&gt;. Only the first request for a given T pays the cost of
	    /// building its factory.
	    /// </summary>
	    public T CreateActionProxy<T>(IMessagingConnection messagingConnection, ApplicationInstanceReference host,
            ActionReference actionReference, TimeSpan? defaultTimeout = null) where T: class, IActionProxyBase, IStrongTypedActionProxy
		{
            // If the factory cannot be built, the InvalidOperationException propagates and nothing
            // is stored, so a later call for the same T tries again.
            var dynamicTypeFactory = this._dynamicProxyFactoriesCache.GetOrAdd(typeof(T), CreateDynamicProxyFactory);
			return (T)dynamicTypeFactory(messagingConnection, host, actionReference, defaultTimeout);
	    }

        #region Methods

        private static void CheckActionKindInMetadata(ActionMetadata action, ActionKind expectedKind)
        {
            // The kind is compared exactly, so a proxy of one kind can never be built from
            // metadata of the other.
            if (action.Kind != expectedKind)
            {
                throw new ArgumentException(
                    string.Format(
                        "Metadata for action of type {0} expected, but {1} provided", expectedKind, action.Kind),
                    "action");
            }
        }

        /// <summary>
        /// True only for generic constructions of the two base proxy definitions; for example
        /// IActionProxy&lt;A, B&gt; passes, while a non-generic interface or a derived interface
        /// fails.
        /// </summary>
        private static bool IsBaseProxyInterface(Type interfaceType)
        {
            return interfaceType.IsGenericType
                   && (interfaceType.GetGenericTypeDefinition() == typeof(IActionProxy<,>)
                       || interfaceType.GetGenericTypeDefinition() == typeof(IStreamingActionProxy<,>));
        }

        /// <summary>
        /// The factory's type arguments and wrapper are fixed here, once per interface type, and
        /// the returned delegate only creates instances.
        /// </summary>
        private Func<IMessagingConnection, ApplicationInstanceReference, ActionReference, TimeSpan?, object> CreateDynamicProxyFactory(Type interfaceType)
        {
            Log.InfoFormat("Creating dynamic action proxy factory: proxy type = {0}", interfaceType);

            // First checks the requested type itself and then its inherited interfaces; if none is
            // a base proxy interface, First throws and the catch below reports it.
            try
            {
                // Finding required IActionProxy<,> or IStreamingActionProxy<,> interface
                var requiredProxyFactoryInterface = new[] {interfaceType}.Concat(interfaceType.GetInterfaces()).First(IsBaseProxyInterface);
                var isStreaming = requiredProxyFactoryInterface.GetGenericTypeDefinition() == typeof(IStreamingActionProxy<,>);
                var factoryInterfaceType = isStreaming ? CreateStreamingActionProxyMethodInfo : CreateActionProxyMethodInfo;

                // Creating generic type definition for factory method
                var createMethodDefinition = factoryInterfaceType.MakeGenericMethod(requiredProxyFactoryInterface.GetGenericArguments());

                // Creating proxy wrapper that implements IActionProxy<,> or IStreamingActionProxy<,>;
                // which will also implementing required interface, if it's not one of IActionProxy<,> or IStreamingActionProxy<,>
                var wrapperTypeDefinition = isStreaming ? typeof(StreamingActionProxyWrapper<,>) : typeof(ActionProxyWrapper<,>);
                // The wrapper is closed over the same message types as the base interface, so an
                // interface deriving from IStreamingActionProxy<A, B> gets
                // StreamingActionProxyWrapper<A, B>.
                var proxyWrapperType = wrapperTypeDefinition.MakeGenericType(requiredProxyFactoryInterface.GetGenericArguments());
                Type wrapperType = null;

                // When T is itself IActionProxy<A, B> or IStreamingActionProxy<A, B>, no extra
                // type is generated and the typed proxy is returned as it is.
                if (!IsBaseProxyInterface(interfaceType))
                {
                    Log.DebugFormat("Creating dynamic action proxy wrapper for {0}", interfaceType);
                    // The generated type is built when the factory is created and is reused for
                    // every proxy that this delegate later produces.
                    wrapperType = DynamicTypeHelper.CreateProxyWithAdditionalInterface(proxyWrapperType, interfaceType);
                }

                // The delegate runs later, outside this try, so failures while creating a proxy
                // are not rewrapped by the catch below; errors thrown by the invoked method come
                // back through MethodInfo.Invoke wrapped in TargetInvocationException.
                return (connection, appReference, actionReference, timeout) =>
                    {
                        var proxy = createMethodDefinition.Invoke(this, new object[] { connection, appReference, actionReference, timeout });

                        // If wrapper type is defined for dynamic type, creating and instance of it and adding resulting proxy into constructor
                        if (wrapperType != null)
                        {
                            // The generated type is constructed with the typed proxy as its single
                            // argument, and the resulting object is what the caller casts to T.
                            proxy = Activator.CreateInstance(wrapperType, proxy);
                        }

                        return proxy;
                    };

            }
            catch (Exception ex)
            {
                // Any failure while building the factory is reported as this message, including a
                // type with no base proxy interface and an error during type generation, with the
                // cause kept as the inner exception.
                throw new InvalidOperationException(string.Format("Proxy type {0} does not implement {1} or {2}", interfaceType, typeof(IActionProxy<,>), typeof(IStreamingActionProxy<,>)), ex);
            }
        }

        #endregion
    }
}
