using System;
using System.Runtime.Serialization;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about notifications.
    /// </summary>
    [Serializable]
    [DataContract(Name = "notification", Namespace = "autobahn")]
    public sealed class NotificationMetadata :
        BaseLeafMetadata
    {
        /// <summary>
        /// Any TimeSpan is accepted, including zero and negative values; no range check is made.
        /// </summary>
        [DataMember(Name = "delay", IsRequired = true, Order = 0)]
        private readonly TimeSpan _delay;

        /// <summary>
        /// Returns a new <see cref="NotificationMetadata"/> type.
        /// </summary>
        /// <param name="delay">The delay before show notification.</param>
        public NotificationMetadata(TimeSpan delay)
        {
            _delay = delay;
        }

        /// <summary>
        /// Gets a time span before displaying the notification.
        /// </summary>
        public TimeSpan Delay => _delay;

        protected override void AcceptCore(IUiMetadataVisitor visitor) =>
            visitor.Visit(this);
    }
}
