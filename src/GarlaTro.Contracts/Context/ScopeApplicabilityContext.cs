/*
 * Applicability context that pairs an ApplicabilityLevel with the base class's Added flag. It is
 * sealed, and it is equal to another ScopeApplicabilityContext only when both the level and the
 * flag match. The hash is built from the same two values, so equal instances hash the same.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Common.Helpers;

namespace GarlaTro.Contracts.Context
{
    [Serializable]
    [DataContract(Name = "ScopeApplicabilityContext")]
    [ImmutableObject(true)]
    public sealed class ScopeApplicabilityContext : BaseApplicabilityContext, IEquatable<ScopeApplicabilityContext>
    {
        /// <summary>
        /// Serialized as "level" with Order 0, and it must be present when deserializing.
        /// </summary>
        [DataMember(Name = "level", IsRequired = true, Order = 0)]
        private readonly ApplicabilityLevel _level;

        public ScopeApplicabilityContext(ApplicabilityLevel level, Boolean added) : base(added)
        {
            _level = level;
        }

        public ApplicabilityLevel Level
        {
            get { return _level; }
        }

        public Boolean Equals(ScopeApplicabilityContext context)
        {
            if (context == null)
            {
                return false;
            }

            // Both fields must match: the same level with a different Added value is unequal.
            return context.Level.Equals(Level) && context.Added == Added;
        }

        public override void Accept(IMetadataContextVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");

            visitor.Visit(this);
        }

        protected override Boolean EqualsCore(BaseMetadataContext context)
        {
            // Any other context type becomes null after the as cast and compares unequal.
            return Equals(context as ScopeApplicabilityContext);
        }

        protected override Int32 GetHashCodeCore()
        {
            // The level is cast to Int32 before hashing, and the result is combined with Added to
            // match the two fields Equals compares.
            return HashCodeHelper.GetHashCode((Int32)_level, Added);
        }
    }
}
