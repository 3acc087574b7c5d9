using System;
using System.Collections.Generic;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// The new key is what the base stores and hashes, and equality also compares it; provider key and visiting
    /// go through the wrapped prerequisite.
    /// </summary>
    public sealed class KeyedPrerequisiteWrapper<TKey, TPrerequisite> : KeyedPrerequisite<TKey, TPrerequisite>
    {
        private readonly KeyedPrerequisite<TKey, TPrerequisite> _prerequisite;

        public KeyedPrerequisiteWrapper(KeyedPrerequisite<TKey, TPrerequisite> prerequisite, TKey key)
            : base(key, prerequisite.Options)
        {
            _prerequisite = prerequisite;
        }

        protected override bool EqualsCore(BasePrerequisite other)
        {
            var m = other as KeyedPrerequisiteWrapper<TKey, TPrerequisite>;
            // Wrappers compare equal only when both their keys and their wrapped prerequisites are equal.
            return m != null && EqualityComparer<TKey>.Default.Equals(Key, m.Key) && _prerequisite.Equals(m._prerequisite);
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return _prerequisite.ToProviderKey();
        }

        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            _prerequisite.Accept(visitor);
        }
    }
}
