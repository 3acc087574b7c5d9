namespace BrariVan.Synapse.Broker
{
    using System.CodeDom.Compiler;
    using BrariVan.Synapse.Client;

    /// <summary>
    /// Message representation of <code>BrariVan.Synapse.Broker.SynapseReference.1</code>
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [Message("BrariVan.Synapse.Broker.SynapseReference.1")]
    public class SynapseReferenceMessage1
    {
        private SynapseReferenceMessage1() { }

        /// <summary>
        /// Gets the full name.
        /// </summary>
        /// <value>
        /// The full name.
        /// </value>
        [MessageField("FullName", 0)]
        public string FullName { get; private set; }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        [MessageField("Version", 1)]
        public int Version { get; private set; }

        /// <summary>
        /// Creates a new builder.
        /// </summary>
        /// <returns>The builder to build the message from</returns>
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Builder to create instances of <see cref="SynapseReferenceMessage1"/>
        /// </summary>
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private string _fullName;
            private int _version;

            /// <summary>
            /// Initializes a new instance of the <see cref="Builder"/> class.
            /// </summary>
            public Builder()
            { }

            /// <summary>
            /// Builds the message with the specified parameters.
            /// </summary>
            /// <returns>The instance that has been built</returns>
            public SynapseReferenceMessage1 Build()
            {
                return new SynapseReferenceMessage1
                {
                    FullName = _fullName,
                    Version = _version
                };
            }

            /// <summary>
            /// Sets the field <c>FullName</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetFullName(string value)
            {
                _fullName = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>Version</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetVersion(int value)
            {
                _version = value;
                return this;
            }
        }
    }
}
