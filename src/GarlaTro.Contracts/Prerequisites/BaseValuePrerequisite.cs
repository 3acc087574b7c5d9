/*
 * Base for prerequisites that compute a value instead of naming a provider type. It holds the
 * metadata describing what the computation needs, passes metadata visitors into it, and maps every
 * subclass to one shared provider key.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Base class for prerequisites that provide a value.
    /// </summary>
    [DataContract(Name = "BaseValuePrerequisite")]
    [Serializable]
    public abstract class BaseValuePrerequisite<TPrerequisite> : Prerequisite<TPrerequisite>, IValuePrerequisite
    {
        [DataMember(Name = "prerequisite", IsRequired = true)]
        private readonly PrerequisiteMetadata _prerequisiteMetadata;

        /// <summary>
        /// The metadata is required because AcceptCore dereferences it without a check.
        /// </summary>
        protected BaseValuePrerequisite(PrerequisiteMetadata prerequisiteMetadata)
        {
            Guard.ArgumentIsNotNull(prerequisiteMetadata, "prerequisiteMetadata");

            _prerequisiteMetadata = prerequisiteMetadata;
        }

        #region IPrerequisite Members

        public PrerequisiteMetadata PrerequisiteMetadata
        {
            get
            {
                return _prerequisiteMetadata;
            }
        }

        /// <summary>
        /// Gets the prerequisite value asynchronously.
        /// </summary>
        /// <param name="context">The context.</param>
        public abstract Task<object> GetValueAsync(IPrerequisiteCallbackContext context);

        #endregion

        #region BasePrerequisite Members

        /// <summary>
        /// Sealed so that metadata visitors always reach the required prerequisites declared in the
        /// metadata.
        /// </summary>
        protected sealed override void AcceptCore(IMetadataVisitor visitor)
        {
            _prerequisiteMetadata.Accept(visitor);
        }

        protected sealed override BasePrerequisite ConvertToProviderKey()
        {
            // Every subclass returns this one shared key, regardless of its own type or fields.
            return PrerequisiteExtensions.ValuePrerequisiteProvideKey;
        }

        #endregion
    }
}
