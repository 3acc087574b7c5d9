#region Using Directives

using System;
using System.Globalization;
using System.Runtime.Serialization;

using BrariVan.Common;

#endregion

namespace GarlaTro.Contracts.Exceptions
{
    /// <summary>
    /// This exception is thrown when there is a configuration problem - such as:
    /// circular dependency or a missing dependency
    /// </summary>
    // Non-Serializable exceptions should be internal but we decided to allow any exception to be serializable,
    // even an el-Cheapo. This is controlled through code analysis rule SerializableRuleHelper.AllExceptions

    [Serializable]
    public class PrerequisiteProviderException : MetadataValidationException
    {
        #region Constants and Fields

        /// <summary>
        /// Key under which the provider name is stored in the serialization info; it must match
        /// between GetObjectData and the deserializing constructor.
        /// </summary>
        private const string ProviderKey = "Provider";

        /// <summary>
        /// Assigned by the constructors that take a provider name and by the deserializing
        /// constructor; an instance built from a provider type reports a null ProviderName.
        /// </summary>
        private readonly string _providerName;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The provider name becomes the first line of the message; with an empty extra message the
        /// text is the name followed by a bare newline.
        /// </summary>
        public PrerequisiteProviderException(string providerName)
            : this(providerName, null, string.Empty)
        {
        }

        public PrerequisiteProviderException(string providerName, Exception innerException)
            : this(providerName, innerException, string.Empty)
        {
        }

        /// <summary>
        /// This overload has no guard, so a null name or message formats as empty text instead of
        /// throwing.
        /// </summary>
        public PrerequisiteProviderException(string providerName, string message)
            : base(FormatMessage(providerName, message))
        {
            _providerName = providerName;
        }

        /// <summary>
        /// The guards run after the base constructor has already formatted the message, so a null
        /// argument still yields an ArgumentNullException but only once the message is built.
        /// </summary>
        public PrerequisiteProviderException(string providerName, Exception innerException, string message)
            : base(FormatMessage(providerName, message), innerException)
        {
            Guard.ArgumentIsNotNull(providerName, "providerName");
            Guard.ArgumentIsNotNull(message, "message");
            _providerName = providerName;
        }

        /// <summary>
        /// The provider type is formatted with its ToString, which is normally the full type name.
        /// </summary>
        public PrerequisiteProviderException(Type providerType)
            : this(providerType, null, string.Empty)
        {
        }

        public PrerequisiteProviderException(Type providerType, Exception innerException)
            : this(providerType, innerException, string.Empty)
        {
            Guard.ArgumentIsNotNull(providerType, "providerType");
        }

        public PrerequisiteProviderException(Type providerType, Exception innerException, string message)
            : base(FormatMessage(providerType, message), innerException)
        {
            Guard.ArgumentIsNotNull(providerType, "providerType");
            Guard.ArgumentIsNotNull(message, "message");
        }

        public PrerequisiteProviderException(Type providerType, string message)
            : this(providerType, null, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrerequisiteProviderException"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected PrerequisiteProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Guard.ArgumentIsNotNull(info, "info");

            // GetString throws if the key is absent, so data written without the "Provider" entry
            // cannot be read back.
            _providerName = info.GetString(ProviderKey);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the provider name.
        /// </summary>
        public string ProviderName
        {
            get { return _providerName; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="info">
        /// The <see cref="T:System.Runtime.Serialization.SerializationInfo"/>
        /// that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="T:System.Runtime.Serialization.StreamingContext"/>
        /// that contains contextual information about the source or destination.
        /// </param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data must be written first so the inherited message and inner exception
            // round-trip along with the provider name.
            base.GetObjectData(info, context);

            // Serialize fields
            info.AddValue(ProviderKey, _providerName);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Produces "provider", a newline, then the extra message, for example "MyProvider"
        /// followed by a newline and "missing dependency"; a null provider or message formats as
        /// empty text.
        /// </summary>
        private static string FormatMessage(object provider, string additionalMessage)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", provider, Environment.NewLine, additionalMessage);
        }

        #endregion
    }
}
