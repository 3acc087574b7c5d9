using System;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Infrastructure.Contracts.Threading
{
    /// <summary>
    /// The timeout is held as a prerequisite, so it can be a fixed value or come from elsewhere.
    /// </summary>
    public sealed class TimeoutTaskFactoryPrerequisite : KeyedPrerequisite<Prerequisite<TimeSpan>, ITimeoutTaskFactory>
    {
        /// <inheritdoc />
        public TimeoutTaskFactoryPrerequisite(TimeSpan timeout)
            : this(new ValuePrerequisite<TimeSpan>(timeout))
        {
        }

        /// <inheritdoc />
        public TimeoutTaskFactoryPrerequisite(Prerequisite<TimeSpan> timeout)
            : base(key: timeout)
        {
            Guard.ArgumentIsNotNull(timeout, nameof(timeout));
        }

        /// <inheritdoc />
        protected override BasePrerequisite ConvertToProviderKey()
            => ProviderKey;

        /// <inheritdoc />
        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            // The base AcceptCore is not called. Only the timeout key is visited, and it is
            // skipped on the keyless provider key.
            if (!ReferenceEquals(Key, null))
            {
                Key.Accept(visitor: visitor);
            }
        }

        /// <summary>
        /// Keyless instance, used only for ProviderKey.
        /// </summary>
        private TimeoutTaskFactoryPrerequisite()
        { }

        /// <summary>
        /// Provider key.
        /// </summary>
        public static readonly TimeoutTaskFactoryPrerequisite ProviderKey = new TimeoutTaskFactoryPrerequisite();
    }
}
