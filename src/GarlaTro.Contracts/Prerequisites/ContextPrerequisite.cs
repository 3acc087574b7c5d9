using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Represents a prerequisite whose value is provided by an instance context.
    /// </summary>
    public sealed class ContextPrerequisite<T> : Prerequisite<T>
    {
        private readonly InstanceContextKey _key;

        /// <summary>
        /// With this constructor Key stays at its default value.
        /// </summary>
        public ContextPrerequisite()
        {
        }

        public ContextPrerequisite(InstanceContextKey key)
        {
            _key = key;
        }

        /// <summary>
        /// Gets the instance context key.
        /// </summary>
        public InstanceContextKey Key
        {
            get
            {
                return _key;
            }
        }

        /// <summary>
        /// Converts the context prerequisite to a provider key.
        /// </summary>
        protected override BasePrerequisite ConvertToProviderKey()
        {
            // All context prerequisites map onto one shared provider key, whatever their key or
            // type.
            return PrerequisiteExtensions.ContextPrerequisiteProviderKey;
        }
    }
}
