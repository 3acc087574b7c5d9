/*
 * Holds one action's references, description and message models, and finds a message model by its
 * reference. The constructor copies the messages into an array and indexes them in a dictionary.
 * MapMessage is therefore a hash lookup that throws OpusException when the reference is absent.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Opus.Service.Contracts;

namespace BrariVan.Toolbar.Opus.Service.Model
{
    internal class Action : IAction
    {
        private readonly Dictionary<IMessageReference, IMessage> _messagesMap;
        public Action(IActionReference actionReference, IApplicationReference applicationReference, string description, IEnumerable<IMessage> messages)
        {
            ActionReference = actionReference;
            ApplicationReference = applicationReference;
            Description = description;
            // Copied once so that Messages and the map see the same items, even if the input is a
            // lazy sequence.
            Messages = messages.ToArray();
            // ToDictionary throws on two messages with equal references, so each message reference
            // must be unique within an action.
            _messagesMap = Messages.ToDictionary(x => x.MessageReference, y => y);
        }

        public IActionReference ActionReference { get; private set; }

        public IApplicationReference ApplicationReference { get; private set; }

        public string Description { get; private set; }

        public IEnumerable<IMessage> Messages { get; private set; }

        public IMessage MapMessage(IMessageReference messageReference)
        {
            if (_messagesMap.TryGetValue(messageReference, out var message))
            {
                return message;
            }

            throw new OpusException($"Cannot find matching message model for {messageReference}");
        }
    }
}
