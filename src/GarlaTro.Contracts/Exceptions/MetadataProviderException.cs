namespace GarlaTro.Contracts.Exceptions {
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using BrariVan.Common;

    /// <summary>
    /// Thrown when there is an exception during retrieving the metadata items.
    /// </summary>
    [Serializable]
    public class MetadataProviderException : MetadataValidationException {
        private const string MetadataProviderKey = "Provider";
        private readonly Type _metadataProviderType;

        /// <summary>
        /// Constructs an instance of <see cref="MetadataProviderException"/>.
        /// </summary>
        /// <param name="metadataProviderType">The type of <see cref="IMetadataProvider"/> responsible to provide the metadata.</param>
        /// <param name="message">The message that describes the error.</param>
        public MetadataProviderException(Type metadataProviderType, string message)
            : base(FormatMessage(metadataProviderType, message)) {
            // The message has already been built by the base call before this check. The provider
            // type is printed with its ToString.
            Guard.ArgumentIsNotNull(metadataProviderType, "metadataProviderType");

            _metadataProviderType = metadataProviderType;
        }

        /// <summary>
        /// Constructs an instance of <see cref="MetadataProviderException"/>.
        /// </summary>
        /// <param name="metadataProviderType">The type of <see cref="IMetadataProvider"/> responsible to provide the metadata.</param>
        /// <param name="innerException">The inner exception.</param>
        public MetadataProviderException(Type metadataProviderType, Exception innerException)
            : base(FormatMessage(metadataProviderType, null), innerException) {
            // The message part is rendered empty here, because string.Format prints null as
            // nothing. The cause is carried only by the inner exception.
            Guard.ArgumentIsNotNull(metadataProviderType, "metadataProviderType");

            _metadataProviderType = metadataProviderType;
        }

        /// <summary>
        /// Constructs an instance of <see cref="MetadataProviderException"/>.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        protected MetadataProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
            Guard.ArgumentIsNotNull(info, "info");

            // The key must match the one written in GetObjectData.
            _metadataProviderType = (Type)info.GetValue(MetadataProviderKey, typeof(Type));
        }

        /// <summary>
        /// The type of <see cref="IMetadataProvider"/> responsible to provide the metadata.
        /// </summary>
        public Type MetadataProviderType {
            get {
                return _metadataProviderType;
            }
        }

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">
        /// The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);

            // Written under the same key that the serialization constructor reads back.
            info.AddValue(MetadataProviderKey, _metadataProviderType);
        }

        private static string FormatMessage(Type metadataProviderType, string message) {
            // Invariant culture keeps the text stable. A null message leaves "Message: " followed
            // by nothing.
            return string.Format(CultureInfo.InvariantCulture,
                "An exception occurred in metadata provider: {0}. Message: {1}", metadataProviderType, message);
        }
    }
}
