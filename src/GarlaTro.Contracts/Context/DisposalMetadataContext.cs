/*
 * Tags metadata with an instance context key and tests whether a given key matches any such tag
 * within a metadata context tree. AreApplicable runs a private visitor over the context. Each
 * disposal context the visitor meets checks its own key against the given one, and the first match
 * makes the answer true. A tree with no matching disposal context gives false.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;

using BrariVan.Common;

using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;

#endregion

namespace GarlaTro.Contracts.Context
{
    [Serializable, DataContract(Name = "DisposalMetadataContext")]
    public sealed class DisposalMetadataContext : BaseMetadataContext
    {
        [DataMember(Name = "contextKey")]
        private readonly InstanceContextKey _contextKey;

        public DisposalMetadataContext(InstanceContextKey contextKey)
        {
            _contextKey = contextKey;
        }

        public InstanceContextKey ContextKey
        {
            get { return _contextKey; }
        }

        /// <summary>
        /// Reads the context from the metadata and passes it to the overload below, so a null
        /// Context fails that overload's null check.
        /// </summary>
        public static bool AreApplicable(BaseMetadata metadata, InstanceContextKey contextKey)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");

            return AreApplicable(metadata.Context, contextKey);
        }

        public static bool AreApplicable(BaseMetadataContext metadataContext, InstanceContextKey contextKey)
        {
            Guard.ArgumentIsNotNull(metadataContext, "metadataContext");

            var reader = new IsDisposalApplicableReader(contextKey);
            metadataContext.Accept(reader);

            return reader.IsApplicable;
        }

        public override void Accept(IMetadataContextVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override bool EqualsCore(BaseMetadataContext other)
        {
            var context = (DisposalMetadataContext)other;

            return context._contextKey == this._contextKey;
        }

        protected override int GetHashCodeCore()
        {
            return ContextKey.GetHashCode();
        }

        private sealed class IsDisposalApplicableReader : BaseMetadataContextVisitor
        {
            private readonly InstanceContextKey _key;
            private bool _isApplicable;

            public IsDisposalApplicableReader(InstanceContextKey key)
            {
                this._key = key;
            }

            public bool IsApplicable
            {
                get { return _isApplicable; }
            }

            public override void Visit(DisposalMetadataContext context)
            {
                // Once one disposal context has matched, later ones are skipped so a true result
                // can't be overwritten with false.
                if (_isApplicable)
                {
                    return;
                }

                // The stored key's IsApplicableTo is called with the queried key, not the other
                // way round.
                _isApplicable = context.ContextKey.IsApplicableTo(_key);
            }
        }
    }
}
