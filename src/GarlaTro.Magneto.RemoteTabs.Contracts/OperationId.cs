using System;
using System.Runtime.Serialization;
using System.Threading;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [DataContract]
    public class OperationId : IEquatable<OperationId>
    {
        #region Fields

        /// <summary>
        /// Process-wide counter, so ids are unique only within one process. The first id is 1.
        /// </summary>
        private static long operationIdSequence;

        /// <summary>
        /// Serialized as a field. Deserialization skips the constructor, so a received id keeps the
        /// sender's number and does not advance this process's counter.
        /// </summary>
        [DataMember]
        private readonly long _operationId;

        #endregion Fields

        #region Constructors

        public OperationId()
        {
            // Interlocked gives concurrent constructors distinct ids.
            _operationId = Interlocked.Increment(ref operationIdSequence);
        }

        #endregion Constructors

        #region Properties

        public long Id
        {
            get { return _operationId; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Two instances are equal when their numbers match, so ids created in different processes
        /// can compare equal.
        /// </summary>
        public bool Equals(OperationId other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return _operationId == other._operationId;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        /// <filterpriority>2</filterpriority>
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

            // An exact type match is required, so a derived instance never equals a base one.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((OperationId)obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            return _operationId.GetHashCode();
        }

        public static bool operator ==(OperationId left, OperationId right)
        {
            // Static object.Equals treats two nulls as equal and one null as unequal. Otherwise it
            // calls the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(OperationId left, OperationId right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return _operationId.ToString();
        }
        #endregion Methods
    }
}
