#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

using BrariVan.Common;

using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

#endregion

namespace GarlaTro.Contracts.Exceptions
{
    /// <summary>
    /// Thrown when a prerequisite metadata has missing required prerequisite.
    /// </summary>
    // Non-Serializable exceptions should be internal but we decided to allow any exception to be serializable,
    // even an el-Cheapo. This is controlled through code analysis rule SerializableRuleHelper.AllExceptions
    [Serializable]
    public class RequiredPrerequisiteMetadataException : MetadataValidationException
    {
        #region Constants and Fields

        /// <summary>
        /// Serialization keys; these names must stay in step with GetObjectData and the
        /// deserializing constructor.
        /// </summary>
        private const string MetadataKey = "Metadata";
        private const string PrerequisitesKey = "Prerequisites";

        private readonly PrerequisiteMetadata _metadata;
        private readonly BasePrerequisite[] _invalidPrerequisites;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredPrerequisiteMetadataException"/> class.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="invalidPrerequisites">The invalid prerequisites.</param>
        public RequiredPrerequisiteMetadataException(PrerequisiteMetadata metadata, IEnumerable<BasePrerequisite> invalidPrerequisites)
            : base(FormatMessage(metadata, invalidPrerequisites))
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");
            Guard.ArgumentIsNotNull(invalidPrerequisites, "invalidPrerequisites");

            _metadata = metadata;

            // The sequence is copied into an array so later changes to the caller's collection do
            // not alter the exception, and a lazy query is enumerated only once more after the
            // message has been formatted.
            _invalidPrerequisites = invalidPrerequisites.ToArray();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredPrerequisiteMetadataException"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected RequiredPrerequisiteMetadataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Guard.ArgumentIsNotNull(info, "info");

            // The metadata and prerequisite types must themselves be serializable for this round
            // trip to succeed.
            _metadata = (PrerequisiteMetadata)info.GetValue(MetadataKey, typeof(PrerequisiteMetadata));
            _invalidPrerequisites = (BasePrerequisite[])info.GetValue(PrerequisitesKey, typeof(BasePrerequisite[]));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the metadata.
        /// </summary>
        public PrerequisiteMetadata Metadata
        {
            get { return _metadata; }
        }

        /// <summary>
        /// Returns the internal array itself, so a caller that writes to it changes the exception's
        /// contents.
        /// </summary>
        public BasePrerequisite[] InvalidPrerequisites
        {
            get { return _invalidPrerequisites; }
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
            base.GetObjectData(info, context);

            // Serialize fields
            info.AddValue(MetadataKey, _metadata);
            info.AddValue(PrerequisitesKey, _invalidPrerequisites);
        }

        #endregion

        #region Methods

        private static string FormatMessage(PrerequisiteMetadata metadata, IEnumerable<BasePrerequisite> invalidPrerequisites)
        {
            // The message is formatted before the null guards run, so a null argument fails inside
            // string.Join rather than at the guard. The items are joined with " ," as written, for
            // example "A ,B".
            return string.Format(CultureInfo.InvariantCulture, "There are invalid prerequisite '{0}' in prerequisite metadata: {1}.", string.Join(" ,", invalidPrerequisites), metadata);
        }

        #endregion
    }
}
