/*
 * Records, as a non-empty string, the source a provider's metadata came from. Two contexts are
 * equal when their source strings are equal, and the hash comes from the same string, so the two
 * stay consistent.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace GarlaTro.Contracts.Context
{
    [Serializable]
    [DataContract(Name = "ProviderMetadataContext")]
    [ImmutableObject(true)]
    public sealed class ProviderMetadataContext : BaseMetadataContext
    {
        [DataMember(Name = "source")]
        private readonly String _source;

        public ProviderMetadataContext(String source)
        {
            // Rejects empty values, so Source is always a non-empty string after construction.
            Guard.ArgumentIsNotEmpty(source, "source");

            _source = source;
        }

        public String Source
        {
            get { return _source; }
        }

        public override void Accept(IMetadataContextVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override Boolean EqualsCore(BaseMetadataContext other)
        {
            ProviderMetadataContext context = (ProviderMetadataContext)other;

            // The == operator on strings compares ordinally and is case sensitive, so "A" and "a"
            // are different sources.
            return _source == context._source;
        }

        protected override Int32 GetHashCodeCore()
        {
            return _source.GetHashCode();
        }
    }
}
