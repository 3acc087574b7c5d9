namespace BrariVan.Synapse.Broker
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using BrariVan.Synapse.Client;

    /// <summary>
    /// Message representation of <code>BrariVan.Synapse.Broker.Service.1</code>
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [Message("BrariVan.Synapse.Broker.Service.1")]
    public class ServiceMessage1
    {
        private ServiceMessage1() { }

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
        public IEnumerable<ImportedServiceMessage1> ImportedActions { get; private set; }

        /// <summary>
        /// Gets the exported actions.
        /// </summary>
        /// <value>
        /// The exported actions.
        /// </value>
        [MessageField("ExportedActions", 2)]
        public IEnumerable<ActionMessage1> ExportedActions { get; private set; }

        /// <summary>
        /// Creates a new builder.
        /// </summary>
        /// <returns>The builder to build the message from</returns>
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Builder to create instances of <see cref="ServiceMessage1"/>
        /// </summary>
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private SynapseReferenceMessage1 _name;
            private IEnumerable<ImportedServiceMessage1> _importedActions;
            private IEnumerable<ActionMessage1> _exportedActions;

            /// <summary>
            /// Initializes a new instance of the <see cref="Builder"/> class.
            /// </summary>
            public Builder()
            {
                _importedActions = new ImportedServiceMessage1[0];
                _exportedActions = new ActionMessage1[0];
            }

            /// <summary>
            /// Builds the message with the specified parameters.
            /// </summary>
            /// <returns>The instance that has been built</returns>
            public ServiceMessage1 Build()
            {
                return new ServiceMessage1
                {
                    Name = _name,
                    ImportedActions = _importedActions,
                    ExportedActions = _exportedActions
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
            public Builder SetImportedActions(IEnumerable<ImportedServiceMessage1> value)
            {
                _importedActions = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>ExportedActions</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetExportedActions(IEnumerable<ActionMessage1> value)
            {
                _exportedActions = value;
                return this;
            }
        }
    }
}
