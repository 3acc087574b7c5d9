using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Infrastructure.Contracts.WaitHandles
{
    /// <summary>
    /// Represents a prerequisite to access to system wait handle.
    /// </summary>
    public sealed class MutexPrerequisite : KeyedPrerequisite<string, IWaitHandle>
    {
        /// <summary>
        /// Initialize instance of mutex prerequisite.
        /// </summary>
        /// <param name="name">Mutex instance name.</param>
        public MutexPrerequisite(string name)
            : base(name)
        {
            // Rejects null and empty names. Only the private provider-key constructor skips this
            // check.
            Guard.ArgumentIsNotEmpty(name, nameof(name));
        }

        /// <inheritdoc />
        protected override BasePrerequisite ConvertToProviderKey()
            => ProviderKey;

        /// <summary>
        /// Keyless instance, used only for ProviderKey.
        /// </summary>
        private MutexPrerequisite()
        {
        }

        /// <summary>
        /// Provider key.
        /// </summary>
        public static readonly MutexPrerequisite ProviderKey = new MutexPrerequisite();
    }
}
