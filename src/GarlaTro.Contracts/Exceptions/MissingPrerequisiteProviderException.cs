namespace GarlaTro.Contracts.Exceptions
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;
    using BrariVan.Common;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    ///     Thrown when the required prerequisite has no provider.
    /// </summary>
    [Serializable]
    public class MissingPrerequisiteProviderException : MetadataValidationException
    {
        private const string PrerequisiteKey = "Prerequisite";
        private readonly BasePrerequisite _prerequisite;

        /// <summary>
        ///     Constructs an instance of <see cref="MissingPrerequisiteProviderException" />.
        /// </summary>
        /// <param name="prerequisite">
        ///     The required prerequisite
        /// </param>
        public MissingPrerequisiteProviderException(BasePrerequisite prerequisite)
            : base(FormatMessage(prerequisite))
        {
            // The message has already been built by the base call before this check runs.
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            _prerequisite = prerequisite;
        }

        /// <summary>
        ///     Constructs an instance of <see cref="MissingPrerequisiteProviderException" />.
        /// </summary>
        /// <param name="info">
        ///     The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being
        ///     thrown.
        /// </param>
        /// <param name="context">
        ///     The <see cref="StreamingContext" /> that contains contextual information about the source or
        ///     destination.
        /// </param>
        protected MissingPrerequisiteProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Guard.ArgumentIsNotNull(info, "info");

            // The key must match the one written in GetObjectData.
            _prerequisite = (BasePrerequisite)info.GetValue(PrerequisiteKey, typeof(BasePrerequisite));
        }

        /// <summary>
        ///     The prerequisite that has no provider.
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

        private static string FormatMessage(BasePrerequisite prerequisite)
        {
            // Invariant culture keeps the message stable; the prerequisite is printed with its own
            // ToString.
            return string.Format(
                CultureInfo.InvariantCulture,
                "There is no prerequisite provider for {0}", prerequisite);
        }
    }
}
