namespace BrariVan.Synapse.Broker
{
    using System.CodeDom.Compiler;
    using BrariVan.Synapse.Client;

    /// <summary>
    /// Message representation of <code>BrariVan.Synapse.Broker.ElementDetails.1</code>
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [Message("BrariVan.Synapse.Broker.ElementDetails.1")]
    public class ElementDetailsMessage1
    {
        private ElementDetailsMessage1() { }

        /// <summary>
        /// Gets the full name.
        /// </summary>
        /// <value>
        /// The full name.
        /// </value>
        [MessageField("FullName", 0)]
        public SynapseReferenceMessage1 FullName { get; private set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [MessageField("Description", 1)]
        public string Description { get; private set; }

        /// <summary>
        /// Creates a new builder.
        /// </summary>
        /// <returns>The builder to build the message from</returns>
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Builder to create instances of <see cref="ElementDetailsMessage1"/>
        /// </summary>
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private SynapseReferenceMessage1 _fullName;
            private string _description;

            /// <summary>
            /// Initializes a new instance of the <see cref="Builder"/> class.
            /// </summary>
            public Builder()
            { }

            /// <summary>
            /// Builds the message with the specified parameters.
            /// </summary>
            /// <returns>The instance that has been built</returns>
            public ElementDetailsMessage1 Build()
            {
                return new ElementDetailsMessage1
                {
                    FullName = _fullName,
                    Description = _description
                };
            }

            /// <summary>
            /// Sets the field <c>FullName</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetFullName(SynapseReferenceMessage1 value)
            {
                _fullName = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>Description</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetDescription(string value)
            {
                _description = value;
                return this;
            }
        }
    }
}
