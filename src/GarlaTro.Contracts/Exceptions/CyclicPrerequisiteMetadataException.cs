namespace GarlaTro.Contracts.Exceptions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using BrariVan.Common;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    ///     Thrown when there is cyclic dependency in the prerequisites.
    /// </summary>
    [Serializable]
    public class CyclicPrerequisiteMetadataException : MetadataValidationException
    {
        private const string PrerequisitesKey = "Prerequisites";
        private readonly BasePrerequisite[] _cycledPrerequisites;

        /// <summary>
        ///     Constructs an instance of <see cref="CyclicPrerequisiteMetadataException" />.
        /// </summary>
        /// <param name="cycledPrerequisites">The collection of instances of <see cref="BasePrerequisite" />.</param>
        public CyclicPrerequisiteMetadataException(params BasePrerequisite[] cycledPrerequisites)
            : base(FormatMessage(cycledPrerequisites))
        {
            // Called with no arguments, params yields an empty array. The message then ends right
            // after the colon, and CycledPrerequisites is empty.
            Guard.ArgumentIsNotNull(cycledPrerequisites, "cycledPrerequisites");

            // The array is copied, so changes to the caller's array do not alter the reported
            // cycle.
            _cycledPrerequisites = cycledPrerequisites.ToArray();
        }

        /// <summary>
        ///     Constructs an instance of <see cref="CyclicPrerequisiteMetadataException" />.
        /// </summary>
        /// <param name="info">
        ///     The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being
        ///     thrown.
        /// </param>
        /// <param name="context">
        ///     The <see cref="StreamingContext" /> that contains contextual information about the source or
        ///     destination.
        /// </param>
        protected CyclicPrerequisiteMetadataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Guard.ArgumentIsNotNull(info, "info");

            // The key must match the one written in GetObjectData, or deserialization of the cycle
            // fails.
            _cycledPrerequisites = (BasePrerequisite[])info.GetValue(PrerequisitesKey, typeof(BasePrerequisite[]));
        }

        /// <summary>
        /// The collection of cycled prerequisites
        /// </summary>
        public BasePrerequisite[] CycledPrerequisites {
            get {
                return _cycledPrerequisites;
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
            info.AddValue(PrerequisitesKey, _cycledPrerequisites);
        }

        private static string FormatMessage(IEnumerable<BasePrerequisite> cycledPrerequisites)
        {
            // Invariant culture keeps the message the same on every machine. Each prerequisite in
            // the cycle is formatted by its own ToString.
            return string.Format(
                CultureInfo.InvariantCulture,
                "There is a dependency cycle with prerequisites: {0}",
                string.Join(", ", cycledPrerequisites));
        }
    }
}
