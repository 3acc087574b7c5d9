namespace BrariVan.Synapse.Broker
{
    using System.CodeDom.Compiler;
    using BrariVan.Synapse.Client;

    /// <summary>
    /// Message representation of <code>BrariVan.Synapse.Broker.Action.1</code>
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [Message("BrariVan.Synapse.Broker.Action.1")]
    public class ActionMessage1
    {
        private ActionMessage1() { }

        /// <summary>
        /// Gets the details.
        /// </summary>
        /// <value>
        /// The details.
        /// </value>
        [MessageField("Details", 0)]
        public ElementDetailsMessage1 Details { get; private set; }

        /// <summary>
        /// Gets a value indicating whether streaming.
        /// </summary>
        /// <value>
        /// The streaming.
        /// </value>
        [MessageField("IsStreaming", 1)]
        public bool IsStreaming { get; private set; }

        /// <summary>
        /// Gets the input message reference.
        /// </summary>
        /// <value>
        /// The input message reference.
        /// </value>
        [MessageField("InputMessageReference", 2)]
        public SynapseReferenceMessage1 InputMessageReference { get; private set; }

        /// <summary>
        /// Gets the output message reference.
        /// </summary>
        /// <value>
        /// The output message reference.
        /// </value>
        [MessageField("OutputMessageReference", 3)]
        public SynapseReferenceMessage1 OutputMessageReference { get; private set; }

        /// <summary>
        /// Creates a new builder.
        /// </summary>
        /// <returns>The builder to build the message from</returns>
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Builder to create instances of <see cref="ActionMessage1"/>
        /// </summary>
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private ElementDetailsMessage1 _details;
            private bool _isStreaming;
            private SynapseReferenceMessage1 _inputMessageReference;
            private SynapseReferenceMessage1 _outputMessageReference;

            /// <summary>
            /// Initializes a new instance of the <see cref="Builder"/> class.
            /// </summary>
            public Builder()
            { }

            /// <summary>
            /// Builds the message with the specified parameters.
            /// </summary>
            /// <returns>The instance that has been built</returns>
            public ActionMessage1 Build()
            {
                return new ActionMessage1
                {
                    Details = _details,
                    IsStreaming = _isStreaming,
                    InputMessageReference = _inputMessageReference,
                    OutputMessageReference = _outputMessageReference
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
            /// Sets the field <c>IsStreaming</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetIsStreaming(bool value)
            {
                _isStreaming = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>InputMessageReference</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetInputMessageReference(SynapseReferenceMessage1 value)
            {
                _inputMessageReference = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>OutputMessageReference</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetOutputMessageReference(SynapseReferenceMessage1 value)
            {
                _outputMessageReference = value;
                return this;
            }
        }
    }
}
