#region Using Directives

using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using BrariVan.Common.Helpers;

#endregion

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Represents the base applicability context.
    /// </summary>
    [Serializable, DataContract, ImmutableObject(true)]
    public abstract class BaseApplicabilityContext : BaseMetadataContext
    {
        #region Constants and Fields

        /// <summary>
        /// Order 1 places this member after any derived member with Order 0, such as the name in
        /// NamedApplicabilityContext, in the serialized form.
        /// </summary>
        [DataMember(Name = "added", IsRequired = true, Order = 1)]
        private readonly bool _added;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseApplicabilityContext"/> class.
        /// </summary>
        /// <param name="added">
        /// A value indicating whether the applicability context is being added or removed.
        /// </param>
        protected BaseApplicabilityContext(bool added)
        {
            // True means the context adds applicability; false means it removes it.
            _added = added;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the applicability context is being added.
        /// </summary>
        public bool Added
        {
            get { return _added; }
        }

        #endregion
    }
}
