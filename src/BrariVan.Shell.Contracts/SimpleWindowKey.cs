/*
 * Window key that wraps one value of type T with value equality. Two keys are equal only when both
 * are exactly SimpleWindowKey<T> and their wrapped values are equal by object.Equals.
 */
namespace BrariVan.Shell.Contracts
{
    public class SimpleWindowKey<T> : WindowKey
    {
        private readonly T _key;

        public SimpleWindowKey(T key)
        {
            _key = key;
        }

        public T Key
        {
            get
            {
                return _key;
            }
        }

        public bool Equals(SimpleWindowKey<T> other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // object.Equals treats two null keys as equal, so two keys wrapping null match.
            return Equals(other._key, _key);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type check means an instance of a subclass never equals a
            // SimpleWindowKey<T>.
            if (obj.GetType() != typeof(SimpleWindowKey<T>))
            {
                return false;
            }

            return Equals((SimpleWindowKey<T>)obj);
        }

        public override int GetHashCode()
        {
            // A null key hashes to 0, which fits the rule that two null keys are equal.
            return _key == null ? 0 : _key.GetHashCode();
        }
    }
}
