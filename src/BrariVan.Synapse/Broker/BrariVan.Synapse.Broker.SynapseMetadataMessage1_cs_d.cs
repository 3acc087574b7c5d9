namespace BrariVan.Synapse.Broker
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using BrariVan.Synapse.Client;

    /// <summary>
    /// Message representation of <code>BrariVan.Synapse.Broker.SynapseMetadata.1</code>
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [Message("BrariVan.Synapse.Broker.SynapseMetadata.1")]
    public class SynapseMetadataMessage1
    {
        private SynapseMetadataMessage1() { }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        /// <value>
        /// The messages.
        /// </value>
        [MessageField("Messages", 0)]
        public IEnumerable<MessageMessage1> Messages { get; private set; }

        /// <summary>
        /// Gets the services.
        /// </summary>
        /// <value>
        /// The services.
        /// </value>
        [MessageField("Services", 1)]
        public IEnumerable<ServiceMessage1> Services { get; private set; }

        /// <summary>
        /// Gets the enumerations.
        /// </summary>
        /// <value>
        /// The enumerations.
        /// </value>
        [MessageField("Enumerations", 2)]
        public IEnumerable<EnumerationMessage1> Enumerations { get; private set; }

        /// <summary>
        /// Creates a new builder.
        /// </summary>
        /// <returns>The builder to build the message from</returns>
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Builder to create instances of <see cref="SynapseMetadataMessage1"/>
        /// </summary>
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private IEnumerable<MessageMessage1> _messages;
            private IEnumerable<ServiceMessage1> _services;
            private IEnumerable<EnumerationMessage1> _enumerations;

            /// <summary>
            /// Initializes a new instance of the <see cref="Builder"/> class.
            /// </summary>
            public Builder()
            {
                _messages = new MessageMessage1[0];
                _services = new ServiceMessage1[0];
                _enumerations = new EnumerationMessage1[0];
            }

            /// <summary>
            /// Builds the message with the specified parameters.
            /// </summary>
            /// <returns>The instance that has been built</returns>
            public SynapseMetadataMessage1 Build()
            {
                return new SynapseMetadataMessage1
                {
                    Messages = _messages,
                    Services = _services,
                    Enumerations = _enumerations
                };
            }

            /// <summary>
            /// Sets the field <c>Messages</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetMessages(IEnumerable<MessageMessage1> value)
            {
                _messages = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>Services</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetServices(IEnumerable<ServiceMessage1> value)
            {
                _services = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>Enumerations</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetEnumerations(IEnumerable<EnumerationMessage1> value)
            {
                _enumerations = value;
                return this;
            }
        }
    }
}
