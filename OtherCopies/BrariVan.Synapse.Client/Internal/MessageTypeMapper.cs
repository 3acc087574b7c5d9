/*
 * Maps CLR message types to message references taken from the Name of their MessageAttribute,
 * caching each result per type. Types without the attribute are rejected with
 * NotSupportedException.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace BrariVan.Synapse.Client.Internal
{
	internal class MessageTypeMapper : IMessageTypeMapper
	{
        private readonly ConcurrentDictionary<Type, MessageReference> _messageMap = new ConcurrentDictionary<Type, MessageReference>();

		public MessageReference Map(Type messageType)
		{
			// The failing case throws before anything is stored, so an unmarked type throws again
			// on every call. Concurrent first calls may run the lookup twice, but both produce the
			// same reference.
			return _messageMap.GetOrAdd(messageType, GetMessageReferenceFromType);
		}

        static MessageReference GetMessageReferenceFromType(Type messageType)
        {
            var attribute = messageType.GetCustomAttributes(typeof(MessageAttribute), true).OfType<MessageAttribute>().FirstOrDefault();
            if (attribute == null)
            {
                throw new NotSupportedException(string.Format("Type {0} is not marked with '{1}'. Cannot map it to Synapse message.", messageType, typeof(MessageAttribute)));
            }
            return new MessageReference(attribute.Name);
        }
	}
}
