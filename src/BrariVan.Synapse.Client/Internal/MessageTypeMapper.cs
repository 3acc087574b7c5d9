/*
 * Maps a .NET type to the Synapse message reference named by its MessageAttribute, caching the
 * answer for each type.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using BrariVan.Synapse.Client.Protocol;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Internal
{
	internal class MessageTypeMapper : IMessageTypeMapper
	{
		private readonly ConcurrentDictionary<Type, MessageReference> _messageMap =
			new ConcurrentDictionary<Type, MessageReference>();

		public MessageReference Map([NotNull] Type messageType)
		{
			return _messageMap.GetOrAdd(messageType, GetMessageReferenceFromType);
		}

		private static MessageReference GetMessageReferenceFromType([NotNull] Type messageType)
		{
			// Inherited attributes are searched too. A type without the attribute throws and
			// nothing is cached for it, so each later call for that type throws again.
			var attribute = messageType.GetCustomAttributes(typeof(MessageAttribute), true)
				.OfType<MessageAttribute>().FirstOrDefault();
			if (attribute == null)
			{
				throw new NotSupportedException(
					string.Format("Type {0} is not marked with '{1}'. Cannot map it to Synapse message.", messageType,
						typeof(MessageAttribute)));
			}
			return new MessageReference(attribute.Name);
		}
	}
}
