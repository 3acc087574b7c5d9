#region Using Directives

using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using BrariVan.Common;

#endregion

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// The application metadata context.
    /// </summary>
    [Serializable, DataContract(Name = "ApplicationMetadataContext"), ImmutableObject(true)]
    public sealed class ApplicationMetadataContext : BaseMetadataContext
    {
        /// <summary>
        /// The data-contract name "source" is part of the wire format; renaming it breaks existing
        /// serialized data.
        /// </summary>
        [DataMember(Name = "source")]
        private readonly string _source;

        public ApplicationMetadataContext(string source)
        {
            // An empty source is rejected, so Source is always non-empty for instances made
            // through this constructor.
            Guard.ArgumentIsNotEmpty(source, "source");

            _source = source;
        }

        /// <summary>
        /// Gets the source.
        /// </summary>
        public string Source
        {
            get { return _source; }
        }

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor"> The visitor. </param>
        public override void Accept(IMetadataContextVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Equalses the core.
        /// </summary>
        /// <param name="other"> The other. </param>
        /// <returns> </returns>
        protected override bool EqualsCore(BaseMetadataContext other)
        {
            // The cast cannot fail because the base Equals has already checked that both objects
            // have the same runtime type.
            var context = (ApplicationMetadataContext)other;
            return _source == context._source;
        }

        /// <summary>
        /// Gets the hash code core.
        /// </summary>
        /// <returns> </returns>
        protected override int GetHashCodeCore()
        {
            // Hash and equality both use only the source text, so two contexts with the same
            // source are interchangeable as dictionary keys.
            return _source.GetHashCode();
        }
    }
}
