#region Using Directives

using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using BrariVan.Common;

#endregion

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// The module metadata context.
    /// </summary>
    [Serializable, DataContract(Name = "ModuleMetadataContext"), ImmutableObject(true)]
    public sealed class ModuleMetadataContext : BaseMetadataContext
    {
        /// <summary>
        /// The "source" member name is part of the wire format.
        /// </summary>
        [DataMember(Name = "source")]
        private readonly string _source;

        public ModuleMetadataContext(string source)
        {
            // An empty source is rejected, so Source is non-empty for constructed instances.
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
            var context = (ModuleMetadataContext)other;
            // The cast is valid because the base Equals has already matched the runtime types.
            return _source == context._source;
        }

        /// <summary>
        /// Gets the hash code core.
        /// </summary>
        /// <returns> </returns>
        protected override int GetHashCodeCore()
        {
            return _source.GetHashCode();
        }
    }
}
