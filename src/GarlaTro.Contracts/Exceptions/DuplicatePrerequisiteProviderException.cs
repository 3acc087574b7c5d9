namespace GarlaTro.Contracts.Exceptions
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using BrariVan.Common;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    ///     Thrown when a prerequisite is published by two or more providers.
    /// </summary>
    [Serializable]
    public class DuplicatePrerequisiteProviderException : MetadataValidationException
    {
        private const string PrerequisiteKey = "Prerequisite";
        private readonly BasePrerequisite _prerequisite;

        /// <summary>
        ///     Constructs an instance of <see cref="DuplicatePrerequisiteProviderException" />.
        /// </summary>
        /// <param name="prerequisite">The published prerequisite.</param>
        public DuplicatePrerequisiteProviderException(BasePrerequisite prerequisite)
            : this(prerequisite, null)
        {
            // With this constructor the message argument is null, which string.Format renders as
            // empty, so the message ends with the period and a newline.
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            _prerequisite = prerequisite;
        }

        /// <summary>
        ///     Constructs an instance of <see cref="DuplicatePrerequisiteProviderException" />.
        /// </summary>
        /// <param name="prerequisite">The published prerequisite.</param>
        /// <param name="message">The message that describes the error.</param>
        public DuplicatePrerequisiteProviderException(BasePrerequisite prerequisite, string message)
            : base(FormatMessage(prerequisite, message))
        {
            // The message has already been built by the base call before this check runs.
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            _prerequisite = prerequisite;
        }

        /// <summary>
        ///     Constructs an instance of <see cref="DuplicatePrerequisiteProviderException" />.
        /// </summary>
        /// <param name="info">
        ///     The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being
        ///     thrown.
        /// </param>
        /// <param name="context">
        ///     The <see cref="StreamingContext" /> that contains contextual information about the source or
        ///     destination.
        /// </param>
        protected DuplicatePrerequisiteProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Guard.ArgumentIsNotNull(info, "info");

            // The key must match the one written in GetObjectData.
            _prerequisite = (BasePrerequisite)info.GetValue(PrerequisiteKey, typeof(BasePrerequisite));
        }

        /// <summary>
        ///     The published prerequisite.
        /// </summary>
        public BasePrerequisite Prerequisite
        {
            get {
                return _prerequisite;
            }
        }

        /// <summary>
        ///     When overridden in a derived class, sets the <see cref="SerializationInfo" /> with information about the
        ///     exception.
        /// </summary>
        /// <param name="info">
        ///     The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being
        ///     thrown.
        /// </param>
        /// <param name="context">
        ///     The <see cref="StreamingContext" /> that contains contextual information about the source or
        ///     destination.
        /// </param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // Written under the same key that the serialization constructor reads back.
            info.AddValue(PrerequisiteKey, _prerequisite);
        }

        private static string FormatMessage(BasePrerequisite prerequisite, string message)
        {
            // Invariant culture keeps the message stable. Any extra message appears on its own
            // line after the prerequisite.
            return string.Format(
                CultureInfo.InvariantCulture,
                "A prerequisite is published with two or more providers: {0}.{1}{2}",
                prerequisite,
                Environment.NewLine,
                message);
        }
    }
}
