/*
 * Applicability context that marks metadata as required or not, using the Added flag from the base
 * class. Equality compares only that flag for contexts of this type. The hash mixes the runtime
 * type with the flag.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Common.Helpers;

namespace GarlaTro.Contracts.Context
{
    [Serializable]
    [DataContract(Name = "RequiredApplicabilityContext")]
    [ImmutableObject(true)]
    public class RequiredApplicabilityContext : BaseApplicabilityContext
    {
        public RequiredApplicabilityContext(Boolean required) : base(required)
        { }

        public Boolean Equals(RequiredApplicabilityContext context)
        {
            if (context == null)
            {
                return false;
            }

            // Only the Added flag is compared, so two instances built with the same Boolean are
            // equal.
            return context.Added == Added;
        }

        public override void Accept(IMetadataContextVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");

            visitor.Visit(this);
        }

        protected override Boolean EqualsCore(BaseMetadataContext context)
        {
            // The as cast yields null for any other context type, and Equals then returns false.
            return Equals(context as RequiredApplicabilityContext);
        }

        protected override Int32 GetHashCodeCore()
        {
            // Added becomes 1 or 0 and is combined with the runtime type's hash.
            return HashCodeHelper.CombineHashCode(GetType().GetHashCode(), Added ? 1 : 0);
        }
    }
}
