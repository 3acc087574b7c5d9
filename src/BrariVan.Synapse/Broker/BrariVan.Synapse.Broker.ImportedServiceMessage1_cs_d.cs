namespace BrariVan.Synapse.Broker
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using BrariVan.Synapse.Client;

    /// <summary>
    /// Message representation of <code>BrariVan.Synapse.Broker.ImportedService.1</code>
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [Message("BrariVan.Synapse.Broker.ImportedService.1")]
    public class ImportedServiceMessage1
    {
        private ImportedServiceMessage1() { }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [MessageField("Name", 0)]
        public SynapseReferenceMessage1 Name { get; private set; }

        /// <summary>
        /// Gets the imported actions.
        /// </summary>
        /// <value>
        /// The imported actions.
        /// </value>
        [MessageField("ImportedActions", 1)]
        public IEnumerable<SynapseReferenceMessage1> ImportedActions { get; private set; }

        /// <summary>
        /// Creates a new builder.
        /// </summary>
        /// <returns>The builder to build the message from</returns>
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Builder to create instances of <see cref="ImportedServiceMessage1"/>
        /// </summary>
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private SynapseReferenceMessage1 _name;
            private IEnumerable<SynapseReferenceMessage1> _importedActions;

            /// <summary>
            /// Initializes a new instance of the <see cref="Builder"/> class.
            /// </summary>
            public Builder()
            {
                _importedActions = new SynapseReferenceMessage1[0];
            }

            /// <summary>
            /// Builds the message with the specified parameters.
            /// </summary>
            /// <returns>The instance that has been built</returns>
            public ImportedServiceMessage1 Build()
            {
                return new ImportedServiceMessage1
                {
                    Name = _name,
                    ImportedActions = _importedActions
                };
            }

            /// <summary>
            /// Sets the field <c>Name</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetName(SynapseReferenceMessage1 value)
            {
                _name = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>ImportedActions</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetImportedActions(IEnumerable<SynapseReferenceMessage1> value)
            {
                _importedActions = value;
                return this;
            }
        }
    }
}
