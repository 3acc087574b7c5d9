namespace BrariVan.Synapse.Broker
{
    using System.CodeDom.Compiler;
    using BrariVan.Synapse.Client;

    /// <summary>
    /// Message representation of <code>BrariVan.Synapse.Broker.EnumerationEntry.1</code>
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [Message("BrariVan.Synapse.Broker.EnumerationEntry.1")]
    public class EnumerationEntryMessage1
    {
        private EnumerationEntryMessage1() { }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [MessageField("Name", 0)]
        public string Name { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        [MessageField("Value", 1)]
        public int Value { get; private set; }

        /// <summary>
        /// Creates a new builder.
        /// </summary>
        /// <returns>The builder to build the message from</returns>
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Builder to create instances of <see cref="EnumerationEntryMessage1"/>
        /// </summary>
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private string _name;
            private int _value;

            /// <summary>
            /// Initializes a new instance of the <see cref="Builder"/> class.
            /// </summary>
            public Builder()
            { }

            /// <summary>
            /// Builds the message with the specified parameters.
            /// </summary>
            /// <returns>The instance that has been built</returns>
            public EnumerationEntryMessage1 Build()
            {
                return new EnumerationEntryMessage1
                {
                    Name = _name,
                    Value = _value
                };
            }

            /// <summary>
            /// Sets the field <c>Name</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetName(string value)
            {
                _name = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>Value</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetValue(int value)
            {
                _value = value;
                return this;
            }
        }
    }
}
