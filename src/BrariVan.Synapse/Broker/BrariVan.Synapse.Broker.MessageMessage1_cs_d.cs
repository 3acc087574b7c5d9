namespace BrariVan.Synapse.Broker
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using BrariVan.Synapse.Client;

    /// <summary>
    /// Message representation of <code>BrariVan.Synapse.Broker.Message.1</code>
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [Message("BrariVan.Synapse.Broker.Message.1")]
    public class MessageMessage1
    {
        private MessageMessage1() { }

        /// <summary>
        /// Gets the details.
        /// </summary>
        /// <value>
        /// The details.
        /// </value>
        [MessageField("Details", 0)]
        public ElementDetailsMessage1 Details { get; private set; }

        /// <summary>
        /// Gets the fields.
        /// </summary>
        /// <value>
        /// The fields.
        /// </value>
        [MessageField("Fields", 1)]
        public IEnumerable<FieldMessage1> Fields { get; private set; }

        /// <summary>
        /// Creates a new builder.
        /// </summary>
        /// <returns>The builder to build the message from</returns>
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Builder to create instances of <see cref="MessageMessage1"/>
        /// </summary>
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private ElementDetailsMessage1 _details;
            private IEnumerable<FieldMessage1> _fields;

            /// <summary>
            /// Initializes a new instance of the <see cref="Builder"/> class.
            /// </summary>
            public Builder()
            {
                _fields = new FieldMessage1[0];
            }

            /// <summary>
            /// Builds the message with the specified parameters.
            /// </summary>
            /// <returns>The instance that has been built</returns>
            public MessageMessage1 Build()
            {
                return new MessageMessage1
                {
                    Details = _details,
                    Fields = _fields
                };
            }

            /// <summary>
            /// Sets the field <c>Details</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetDetails(ElementDetailsMessage1 value)
            {
                _details = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>Fields</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetFields(IEnumerable<FieldMessage1> value)
            {
                _fields = value;
                return this;
            }
        }
    }
}
