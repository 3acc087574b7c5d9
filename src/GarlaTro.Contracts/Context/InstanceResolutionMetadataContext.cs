using System;
using System.Runtime.Serialization;

using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Represents the instance resolution metadata context.
    /// </summary>
    [Serializable]
    [DataContract(Name = "InstanceResolutionMetadataContext")]
    public sealed class InstanceResolutionMetadataContext : BaseMetadataContext
    {
        #region Constants and Fields

        /// <summary>
        /// Both members are required; data-contract deserialization fails if either one is missing.
        /// </summary>
        [DataMember(Name = "contextKey", IsRequired = true, Order = 0)]
        private readonly InstanceContextKey _contextKey;

        [DataMember(Name = "options", IsRequired = true, Order = 1)]
        private readonly InstanceResolutionOptions _options;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InstanceResolutionMetadataContext"/> class.
        /// </summary>
        /// <param name="contextKey">The context key.</param>
        /// <param name="options">The options.</param>
        public InstanceResolutionMetadataContext(
            InstanceContextKey contextKey, InstanceResolutionOptions options)
        {
            this._contextKey = contextKey;
            this._options = options;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the context key.
        /// </summary>
        public InstanceContextKey ContextKey
        {
            get { return this._contextKey; }
        }

        /// <summary>
        /// Gets the options.
        /// </summary>
        public InstanceResolutionOptions Options
        {
            get { return this._options; }
        }

        #endregion

        #region Public Methods

        public override void Accept(IMetadataContextVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override bool EqualsCore(BaseMetadataContext other)
        {
            var context = (InstanceResolutionMetadataContext)other;

            // Equality uses both the options and the context key; the hash uses only the options.
            return
                 context._options                == this._options &&
                 Equals(context._contextKey, this._contextKey);
        }

        protected override int GetHashCodeCore()
        {
            // Uses the enum's underlying value as the hash.
            return (int)_options;
        }

        #endregion
    }
}
