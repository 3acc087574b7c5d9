/*
 * Turns a proxy interface type into ActionInfo and caches the result per type. The message
 * references come from its IActionProxy<,> or IStreamingActionProxy<,> type arguments, the action
 * name and timeout from attributes on the type, and the kind from which base interface was found.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
	internal sealed class ActionTypeMapper : IActionTypeMapper
	{
		private readonly IMessageTypeMapper _messageTypeMapper;
		private readonly ConcurrentDictionary<Type, ActionInfo> _cache = new ConcurrentDictionary<Type, ActionInfo>();

		public ActionTypeMapper(IMessageTypeMapper messageTypeMapper) {
			_messageTypeMapper = messageTypeMapper;
		}

		public ActionInfo Map([NotNull] Type actionType) {
			// A type that throws NotSupportedException is not cached, so each later call for it
			// repeats the lookup and throws again.
			return _cache.GetOrAdd(actionType, GetActionInfoFromType);
		}

		[CanBeNull]
		private ActionInfo GetActionInfoFromType([NotNull] Type actionType) {
			var proxyInterface = new[] {actionType}.Concat(actionType.GetInterfaces())
				.FirstOrDefault(x => x.IsGenericType && (x.GetGenericTypeDefinition() == typeof(IActionProxy<,>) || x.GetGenericTypeDefinition() == typeof(IStreamingActionProxy<,>)));
			if (proxyInterface == null) {
				throw new NotSupportedException($@"Cannot map type {actionType} to Synapse action.");
			}

			var messageTypes = proxyInterface.GetGenericArguments();
			var inputMessageReference = _messageTypeMapper.Map(messageTypes[0]);
			var outputMessageReference = _messageTypeMapper.Map(messageTypes[1]);

			// Attributes are searched with inherit set to true, and only the first of each kind is
			// used; when one is absent, the action reference or the timeout is null.
			var actionAttribute = actionType.GetCustomAttributes(typeof(ActionAttribute), true).OfType<ActionAttribute>().FirstOrDefault();
			var actionReference = actionAttribute == null ? null : new ActionReference(actionAttribute.Name);
			var timeoutAttribute = actionType.GetCustomAttributes(typeof(TimeoutAttribute), true).OfType<TimeoutAttribute>().FirstOrDefault();
			var timeout = timeoutAttribute == null ? default(TimeSpan?) : timeoutAttribute.Value;
			var actionKind = proxyInterface.GetGenericTypeDefinition() == typeof(IActionProxy<,>) ? ActionKind.Main : ActionKind.Streaming;
			return new ActionInfo(actionReference, inputMessageReference, outputMessageReference, timeout, actionKind);
		}
	}
}
