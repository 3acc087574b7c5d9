namespace BrariVan.Common
{
    using System;

    /// <summary>
    /// Represents a token object that is return when an event
    /// is subscribed and that can be used to unsusbcribe an event.
    /// </summary>
    public class SubscriptionToken : IEquatable<SubscriptionToken>, IDisposable
    {
        /// <summary>
        /// Equality and hashing rest only on this GUID. Each constructor call makes a new one, so
        /// separately created tokens never compare equal.
        /// </summary>
        private readonly Guid _token;
        /// <summary>
        /// Cleared after the first Dispose, so the unsubscribe action runs at most once.
        /// </summary>
        private Action<SubscriptionToken> _unsubscribeAction;

        /// <summary>
        /// Initializes an instance of the <see cref="SubscriptionToken"/> class.
        /// </summary>
        /// <param name="unsubscribeAction">Action that unsusbcribes the event with this token.</param>
        public SubscriptionToken(Action<SubscriptionToken> unsubscribeAction)
        {
            // A null action is accepted. Dispose then only suppresses finalization.
            _unsubscribeAction = unsubscribeAction;
            _token = Guid.NewGuid();
        }

        /// <summary>
        /// Determines whether the specified <see cref="SubscriptionToken"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The other <see cref="SubscriptionToken"/> to compare.</param>
        /// <returns>A <see cref="Boolean"/> value indicating if both tokens are the same.</returns>
        public bool Equals(SubscriptionToken other)
        {
            return other != null && Equals(_token, other._token);
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The other <see cref="Object"/> to compare.</param>
        /// <returns>A <see cref="Boolean"/> value indicating if both tokens are the same.</returns>
        public override bool Equals(object obj)
        {
            // Reference shortcut. Any non-token object turns into null through 'as' and compares
            // unequal.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return Equals(obj as SubscriptionToken);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A hash code for the current <see cref="SubscriptionToken"/>.</returns>
        public override int GetHashCode()
        {
            return _token.GetHashCode();
        }

        /// <summary>
        /// Unsubscribes the event using the suscription token.
        /// </summary>
        public virtual void Dispose()
        {
            if (_unsubscribeAction != null)
            {
                _unsubscribeAction(this);
                _unsubscribeAction = null;
            }
            GC.SuppressFinalize(this);
        }
    }
}
