namespace BrariVan.Synapse.Broker
{
    using System.CodeDom.Compiler;
    using BrariVan.Synapse.Client;

    /// <summary>
    /// Message representation of <code>BrariVan.Synapse.Broker.Field.1</code>
    /// </summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
    [Message("BrariVan.Synapse.Broker.Field.1")]
    public class FieldMessage1
    {
        private FieldMessage1() { }

        /// <summary>
        /// Gets the details.
        /// </summary>
        /// <value>
        /// The details.
        /// </value>
        [MessageField("Details", 0)]
        public ElementDetailsMessage1 Details { get; private set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        [MessageField("Type", 1)]
        public Type1 Type { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has default value.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has default value; otherwise, <c>false</c>.
        /// </value>
        [MessageField("HasDefaultValue", 2)]
        public bool HasDefaultValue { get; private set; }

        /// <summary>
        /// Gets the default value.
        /// </summary>
        /// <value>
        /// The default value.
        /// </value>
        [MessageField("DefaultValue", 3)]
        public string DefaultValue { get; private set; }

        /// <summary>
        /// Gets the message reference.
        /// </summary>
        /// <value>
        /// The message reference.
        /// </value>
        [MessageField("MessageReference", 4)]
        public SynapseReferenceMessage1 MessageReference { get; private set; }

        /// <summary>
        /// Gets the enumeration reference.
        /// </summary>
        /// <value>
        /// The enumeration reference.
        /// </value>
        [MessageField("EnumerationReference", 5)]
        public SynapseReferenceMessage1 EnumerationReference { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is collection.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is collection; otherwise, <c>false</c>.
        /// </value>
        [MessageField("IsCollection", 6)]
        public bool IsCollection { get; private set; }

        /// <summary>
        /// Creates a new builder.
        /// </summary>
        /// <returns>The builder to build the message from</returns>
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        /// <summary>
        /// Builder to create instances of <see cref="FieldMessage1"/>
        /// </summary>
        [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
        public class Builder
        {
            private ElementDetailsMessage1 _details;
            private Type1 _type;
            private bool _hasDefaultValue;
            private string _defaultValue;
            private SynapseReferenceMessage1 _messageReference;
            private SynapseReferenceMessage1 _enumerationReference;
            private bool _isCollection;

            /// <summary>
            /// Initializes a new instance of the <see cref="Builder"/> class.
            /// </summary>
            public Builder()
            { }

            /// <summary>
            /// Builds the message with the specified parameters.
            /// </summary>
            /// <returns>The instance that has been built</returns>
            public FieldMessage1 Build()
            {
                return new FieldMessage1
                {
                    Details = _details,
                    Type = _type,
                    HasDefaultValue = _hasDefaultValue,
                    DefaultValue = _defaultValue,
                    MessageReference = _messageReference,
                    EnumerationReference = _enumerationReference,
                    IsCollection = _isCollection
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
            /// Sets the field <c>Type</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetType(Type1 value)
            {
                _type = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>HasDefaultValue</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetHasDefaultValue(bool value)
            {
                _hasDefaultValue = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>DefaultValue</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetDefaultValue(string value)
            {
                _defaultValue = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>MessageReference</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetMessageReference(SynapseReferenceMessage1 value)
            {
                _messageReference = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>EnumerationReference</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetEnumerationReference(SynapseReferenceMessage1 value)
            {
                _enumerationReference = value;
                return this;
            }

            /// <summary>
            /// Sets the field <c>IsCollection</c> of the message to the specified value.
            /// </summary>
            /// <param name="value">The new value of the field.</param>
            /// <returns>The builder</returns>
            public Builder SetIsCollection(bool value)
            {
                _isCollection = value;
                return this;
            }
        }
    }
}
