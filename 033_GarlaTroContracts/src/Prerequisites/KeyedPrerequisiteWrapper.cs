using System;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// The new key is what the base stores and hashes, while equality, provider key and visiting
    /// all go through the wrapped prerequisite.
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
            // Wrappers with different keys but the same wrapped prerequisite compare equal.
            return m != null && _prerequisite.Equals(m._prerequisite);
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
