/*
 * Builds action proxies for main and streaming actions, sharing one serializer and type mapper and
 * using TimeService.Instance for timeouts. Untyped factories take metadata and check its kind;
 * typed factories derive the metadata from the message types and wrap an untyped proxy.
 * CreateActionProxy<T> serves any interface derived from IActionProxy<,> or
 * IStreamingActionProxy<,>. For each interface type it builds, once, a delegate that calls the
 * matching typed factory method through reflection and, for derived interfaces, wraps the result
 * in a generated type that also implements the requested interface.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Serialization;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
	/* used via reflection */
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal sealed class ActionProxyFactory : IActionProxyFactory
	{
		private static readonly ILog Log = LogManager.GetLogger<ActionProxyFactory>();

		/// <summary>
		/// The lambda names the generic typed overload so that its definition can later be closed
		/// over the real message types with MakeGenericMethod. The default arguments only satisfy
		/// the call's signature.
		/// </summary>
		private static readonly MethodInfo CreateActionProxyMethodInfo = ReflectionHelper.GetGenericMethodDefinition<ActionProxyFactory, IActionProxy<object, object>>(factory => 
			factory.CreateActionProxy<object, object>(default(IMessagingConnection), default(ApplicationInstanceReference), default(ActionReference), TimeSpan.Zero));
		
		private static readonly MethodInfo CreateStreamingActionProxyMethodInfo = ReflectionHelper.GetGenericMethodDefinition<ActionProxyFactory, IStreamingActionProxy<object, object>>(factory =>
			factory.CreateStreamingActionProxy<object, object>(default(IMessagingConnection), default(ApplicationInstanceReference), default(ActionReference), TimeSpan.Zero));

		private readonly IMessageSerializer _messageSerializer;
		private readonly IMessageTypeMapper _messageTypeMapper;

		/// <summary>
		/// Keyed by the requested proxy interface type; each value is the delegate that
		/// CreateDynamicProxyFactory built for it.
		/// </summary>
		private readonly ConcurrentDictionary<Type, Func<IMessagingConnection, ApplicationInstanceReference, ActionReference, TimeSpan?, object>> _dynamicProxyFactoriesCache = new ConcurrentDictionary<Type, Func<IMessagingConnection, ApplicationInstanceReference, ActionReference, TimeSpan?, object>>();

		public ActionProxyFactory([NotNull] IMessageSerializer messageSerializer, [NotNull] IMessageTypeMapper messageTypeMapper) {
			_messageSerializer = messageSerializer;
			_messageTypeMapper = messageTypeMapper;
		}

		public IActionProxy CreateActionProxy([NotNull] IMessagingConnection messagingConnection, [NotNull] ApplicationInstanceReference host, [NotNull] ActionMetadata action, TimeSpan? defaultTimeout = default(TimeSpan?)) {
			// Metadata of the wrong kind, such as Streaming, throws ArgumentException before any
			// proxy is made.
			CheckActionKindInMetadata(action, ActionKind.Main);
			return new ActionProxy(messagingConnection, _messageSerializer, _messageTypeMapper, TimeService.Instance, host, action, defaultTimeout);
		}

		public IActionProxy<TInputMessage, TOutputMessage> CreateActionProxy<TInputMessage, TOutputMessage>([NotNull] IMessagingConnection messagingConnection, [NotNull] ApplicationInstanceReference host, [NotNull] ActionReference targetAction, TimeSpan? defaultTimeout = default(TimeSpan?)) {
			// The references are mapped once here and fixed in the metadata, so the inner proxy's
			// type checks later compare against these same values.
			var inputMessageReference = _messageTypeMapper.Map(typeof(TInputMessage));
			var outputMessageReference = _messageTypeMapper.Map(typeof(TOutputMessage));

			return new ActionProxy<TInputMessage, TOutputMessage>(new ActionProxy(messagingConnection, _messageSerializer, _messageTypeMapper, TimeService.Instance, host,
				new ActionMetadata(targetAction, inputMessageReference, outputMessageReference, ActionKind.Main), defaultTimeout));
		}

		public IStreamingActionProxy CreateStreamingActionProxy([NotNull] IMessagingConnection messagingConnection, [NotNull] ApplicationInstanceReference host, [NotNull] ActionMetadata action, TimeSpan? defaultTimeout = default(TimeSpan?)) {
			CheckActionKindInMetadata(action, ActionKind.Streaming);
			return new StreamingActionProxy(messagingConnection, _messageSerializer, _messageTypeMapper, TimeService.Instance, host, action, defaultTimeout);
		}

		public IStreamingActionProxy<TInputMessage, TOutputMessage> CreateStreamingActionProxy<TInputMessage, TOutputMessage>([NotNull] IMessagingConnection messagingConnection, [NotNull] ApplicationInstanceReference host, [NotNull] ActionReference targetAction, TimeSpan? defaultTimeout = default(TimeSpan?)) {
			var inputMessageReference = _messageTypeMapper.Map(typeof(TInputMessage));
			var outputMessageReference = _messageTypeMapper.Map(typeof(TOutputMessage));

			return new StreamingActionProxy<TInputMessage, TOutputMessage>(new StreamingActionProxy(messagingConnection, _messageSerializer, _messageTypeMapper, TimeService.Instance, host,
				new ActionMetadata(targetAction, inputMessageReference, outputMessageReference, ActionKind.Streaming), defaultTimeout));
		}

		public T CreateActionProxy<T>([NotNull] IMessagingConnection messagingConnection, [NotNull] ApplicationInstanceReference host, [NotNull] ActionReference actionReference, TimeSpan? defaultTimeout = default(TimeSpan?))
				where T : class, IActionProxyBase, IStrongTypedActionProxy {
			// GetOrAdd may run CreateDynamicProxyFactory more than once when first calls for the
			// same type race, but only one delegate is kept; an exception from it propagates and
			// nothing is cached. The cast to T holds because the delegate returns the typed proxy
			// itself when T is IActionProxy<A,B> or IStreamingActionProxy<A,B>, and otherwise the
			// generated wrapper that implements T.
			return (T) _dynamicProxyFactoriesCache.GetOrAdd(typeof(T), CreateDynamicProxyFactory).Invoke(messagingConnection, host, actionReference, defaultTimeout);
		}

		private static void CheckActionKindInMetadata(ActionMetadata action, ActionKind expectedKind) {
			if (action.Kind != expectedKind) {
				throw new ArgumentException(string.Format("Metadata for action of type {0} expected, but {1} provided", expectedKind, action.Kind), @"action");
			}
		}

		private static bool IsBaseProxyInterface(Type interfaceType) {
			return interfaceType.IsGenericType
				&& (interfaceType.GetGenericTypeDefinition() == typeof(IActionProxy<,>) || interfaceType.GetGenericTypeDefinition() == typeof(IStreamingActionProxy<,>));
		}

		private Func<IMessagingConnection, ApplicationInstanceReference, ActionReference, TimeSpan?, object> CreateDynamicProxyFactory(Type interfaceType) {
			Log.InfoFormat("Creating dynamic action proxy factory: proxy type = {0}", interfaceType);
			try {
				// The requested type is checked first, then its inherited interfaces, so T =
				// IActionProxy<A,B> matches itself while IFoo : IActionProxy<A,B> matches through
				// its interfaces. First throws when nothing matches, and the catch below turns
				// that into a descriptive error.
				var firstProxyBase = 
					new[] { interfaceType }
						.Concat(interfaceType.GetInterfaces())
						.First(IsBaseProxyInterface);

				var isStreamingAction = firstProxyBase.GetGenericTypeDefinition() == typeof(IStreamingActionProxy<,>);
				var createProxyMethodInfo = isStreamingAction ? CreateStreamingActionProxyMethodInfo : CreateActionProxyMethodInfo;
				var createMethodDefinition = createProxyMethodInfo.MakeGenericMethod(firstProxyBase.GetGenericArguments());

				// For IFoo : IActionProxy<A,B> this yields ActionProxyWrapper<A,B>, whose
				// constructor takes the IActionProxy<A,B> that the typed factory method returns.
				var createProxyWrapperType = (isStreamingAction ? typeof(StreamingActionProxyWrapper<,>) : typeof(ActionProxyWrapper<,>)).MakeGenericType(firstProxyBase.GetGenericArguments());
				Type wrapperType = null;
				if (!IsBaseProxyInterface(interfaceType)) {
					Log.DebugFormat("Creating dynamic action proxy wrapper for {0}", interfaceType);
					wrapperType = DynamicTypeHelper.CreateProxyWithAdditionalInterface(createProxyWrapperType, interfaceType);
				}
				
				// Reflection lookups happen once per type above; each call only invokes the closed
				// method on this factory and, when needed, wraps the result.
				return (connection, appReference, actionReference, timeout) => {
					object instance = createMethodDefinition.Invoke(this, new object[] { connection, appReference, actionReference, timeout });
					if (wrapperType != null) {
						instance = Activator.CreateInstance(wrapperType, new[] { instance });
					}
					return instance;
				};
			} catch (Exception ex) {
				// Every failure while building the delegate, not only a missing base interface, is
				// reported with this message, with the original exception kept as inner.
				throw new InvalidOperationException(string.Format(@"Proxy type {0} does not implement {1} or {2}", interfaceType, typeof(IActionProxy<,>), typeof(IStreamingActionProxy<,>)), ex);
			}
		}
	}
}
