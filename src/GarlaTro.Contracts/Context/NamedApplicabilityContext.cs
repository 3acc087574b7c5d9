#region Using Directives

using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using BrariVan.Common;
using BrariVan.Common.Helpers;

#endregion

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Represents the applicability context for a specific name.
    /// </summary>
    [Serializable, DataContract(Name = "NamedApplicabilityContext"), ImmutableObject(true)]
    public sealed class NamedApplicabilityContext : BaseApplicabilityContext, IEquatable<NamedApplicabilityContext>
    {
        #region Constants and Fields

        /// <summary>
        /// Order 0 places the name before the inherited "added" member, which has Order 1, in the
        /// serialized form.
        /// </summary>
        [DataMember(Name = "name", IsRequired = true, Order = 0)]
        private readonly string _name;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedApplicabilityContext"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="isAdded">
        /// A value indicating whether the applicability context is being added or removed.
        /// </param>
        public NamedApplicabilityContext(string name, bool isAdded) : base(isAdded)
        {
            Guard.ArgumentIsNotEmpty(name, "name");

            _name = name;
        }
        
        /// <summary>
        /// The empty name is reserved for the remove-all marker; the public constructor rejects an
        /// empty name, so only CreateRemoveAll can produce it.
        /// </summary>
        private NamedApplicabilityContext() : base(false)
        {
            _name = string.Empty;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _name; }
        }

        public bool RemoveAll
        {
            // True only for the sentinel that has an empty name and is not added, which is what
            // CreateRemoveAll produces.
            get { return Name == string.Empty && !Added; }
        }

        #endregion

        #region Public Methods

        public static NamedApplicabilityContext CreateRemoveAll()
        {
            return new NamedApplicabilityContext();
        }

        /// <summary>
        /// Equalses the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public bool Equals(NamedApplicabilityContext context)
        {
            if (context == null)
            {
                return false;
            }

            // Compares names character by character, which gives the same result as ordinal string
            // equality.
            return context.Added == Added && context.Name.SequenceEqual(Name);
        }

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        /// <exception cref="T:System.ArgumentNullException">One of the <paramref name="visitor"/> parameter is null.</exception>
        public override void Accept(IMetadataContextVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");

            visitor.Visit(this);
        }

        /// <summary>
        /// Equalses the core.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        protected override bool EqualsCore(BaseMetadataContext context)
        {
            return this.Equals(context as NamedApplicabilityContext);
        }

        /// <summary>
        /// Gets the hash code core.
        /// </summary>
        /// <returns></returns>
        protected override int GetHashCodeCore()
        {
            // Hashes the name's characters together with the Added flag, matching the two fields
            // that Equals compares.
            return HashCodeHelper.Combine(HashCodeHelper.GetHashCode(this.Name), this.Added);
        }

        #endregion
    }
}
