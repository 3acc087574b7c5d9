namespace BrariVan.Synapse.Broker
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using BrariVan.Synapse.Client;

    /// <summary>
    /// Message representation of <code>BrariVan.Synapse.Broker.Enumeration.1</code>
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [Message("BrariVan.Synapse.Broker.Enumeration.1")]
    public class EnumerationMessage1
    {
        private EnumerationMessage1() { }

        /// <summary>
        /// Gets the details.
        /// </summary>
        /// <value>
        /// The details.
        /// </value>
        [MessageField("Details", 0)]
        public ElementDetailsMessage1 Details { get; private set; }

        /// <summary>
        /// Gets the possible values.
        /// </summary>
        /// <value>
        /// The possible values.
        /// </value>
        [MessageField("PossibleValues", 1)]
        public IEnumerable<EnumerationEntryMessage1> PossibleValues { get; private set; }

        /// <summary>
        /// Creates a new builder.
        /// </summary>
        /// <returns>The builder to build the message from</returns>
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Builder to create instances of <see cref="EnumerationMessage1"/>
        /// </summary>
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private ElementDetailsMessage1 _details;
            private IEnumerable<EnumerationEntryMessage1> _possibleValues;

            /// <summary>
            /// Initializes a new instance of the <see cref="Builder"/> class.
            /// </summary>
            public Builder()
            {
                _possibleValues = new EnumerationEntryMessage1[0];
            }

            /// <summary>
            /// Builds the message with the specified parameters.
            /// </summary>
            /// <returns>The instance that has been built</returns>
            public EnumerationMessage1 Build()
            {
                return new EnumerationMessage1
                {
                    Details = _details,
                    PossibleValues = _possibleValues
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
            /// Sets the field <c>PossibleValues</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetPossibleValues(IEnumerable<EnumerationEntryMessage1> value)
            {
                _possibleValues = value;
                return this;
            }
        }
    }
}
