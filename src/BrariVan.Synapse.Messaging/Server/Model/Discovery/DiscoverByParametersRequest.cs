/*
 * Discovery request that matches applications by their input message and, optionally, their output
 * message within a discovery location. Its ToString handles an absent message reference.
 */
using System;
using System.Reactive;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    /// <summary>
    /// Discover applications that can serve communication based on message specification
    /// </summary>
    internal sealed class DiscoverByParametersRequest : BaseModel, IDiscoverByParametersRequest
    {
        /// <summary>
        /// This constructor leaves OutputMessage null, so the request carries only an input
        /// message.
        /// </summary>
        public DiscoverByParametersRequest(Guid id,
            IMessageReference inputMessage, DiscoveryLocation discoveryLocation) : base(id)
        {
            InputMessage = inputMessage;
            DiscoveryLocation = discoveryLocation;
        }

        
        /// <summary>
        /// Sets the shared fields through the three-argument constructor first, then adds the
        /// output message.
        /// </summary>
        public DiscoverByParametersRequest(Guid id,
            IMessageReference inputMessage, IMessageReference outputMessage, 
            DiscoveryLocation discoveryLocation)
            : this(id, inputMessage, discoveryLocation)
        {
            OutputMessage = outputMessage;
        }

        public IMessageReference InputMessage { get; private set; }
        
        public IMessageReference OutputMessage { get; private set; }
        
        public DiscoveryLocation DiscoveryLocation { get; private set; }

        public void Accept(IModelTransitVisitor visitor)
        {
            visitor.Visit(this);
        }
        
        public override string ToString()
        {
            return $"Discovery by parameters request: {{Id: {Id}, Input: {ToString(InputMessage)}, Output: {ToString(OutputMessage)}, Location: {DiscoveryLocation}}}";
        }

        /// <summary>
        /// Prints an absent reference as "null" instead of the empty text that string interpolation
        /// would give. For example, a request built without an output message shows "Output: null".
        /// </summary>
        private static string ToString(IMessageReference message)
        {
            return message?.ToString() ?? "null";
        }
    }
}
