using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Common.Helpers;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary> Represents the prerequisite. </summary>
    /// <typeparam name="TPrerequisite"> Type of prerequisite. </typeparam>
    [Serializable]
    [DataContract(Name = "KeyedPrerequisite")]
    [ImmutableObject(true)]
    public class KeyedPrerequisite<TKey, TPrerequisite> : Prerequisite<TPrerequisite>, IKeyedPrerequisite<TKey>
    {
        /// <summary>
        /// The key is serialized before any subclass member, which uses Order 1.
        /// </summary>
        [DataMember(Name = "key", IsRequired = true, Order = 0)]
        private readonly TKey _key;

        /// <summary> Initializes a new instance of the KeyedPrerequisite class. </summary>
        public KeyedPrerequisite()
            : this(default(TKey), PrerequisiteOptions.None)
        {
        }

        /// <summary> Initializes a new instance of the KeyedPrerequisite class. </summary>
        public KeyedPrerequisite(TKey key)
            : this(key, PrerequisiteOptions.None)
        {
        }

        /// <summary> Initializes a new instance of the KeyedPrerequisite class. </summary>
        public KeyedPrerequisite(TKey key, PrerequisiteOptions options)
            : base(options)
        {
            // A null or default key is accepted; the parameterless constructor relies on that.
            _key = key;
        }

        /// <summary> Gets the prerequisite key. </summary>
        public TKey Key
        {
            get
            {
                return _key;
            }
        }

        #region IKeyedPrerequisite Members

        /// <summary>
        /// The untyped key lets callers read the key without knowing TKey; for a value-type key it
        /// is boxed on each read.
        /// </summary>
        object IKeyedPrerequisite.Key
        {
            get
            {
                return _key;
            }
        }

        #endregion

        #region BasePrerequisite Members

        /// <summary> When it overridden in derived class, determines whether the <see cref="KeyedPrerequisite{TKey, TPrerequisite}"/> node equals the object. </summary>
        /// <param name="other"> <see cref="KeyedPrerequisite{TKey, TPrerequisite}"/> object to compare. </param>
        /// <returns> true if other object equals current object; otherwise, false. </returns>
        protected override bool EqualsCore(BasePrerequisite other)
        {
            var prerequisite = other as KeyedPrerequisite<TKey, TPrerequisite>;
            // Only keys are compared here; the prerequisite type and options do not take part in
            // this comparison. Subclasses that override this replace the key test rather than
            // extending it.
            return prerequisite != null && EqualityComparer<TKey>.Default.Equals(_key, prerequisite._key);
        }

        /// <summary> Gets the hash code value. </summary>
        /// <returns> Hash code value. </returns>
        protected override int GetHashCodeCore()
        {
            // The hash mixes in the prerequisite type so that equal keys of different value types
            // tend to land in different buckets.
            return HashCodeHelper.Combine(PrerequisiteType.GetHashCode(), _key);
        }

        #endregion

        #region Prerequisite Members

        /// <summary> Accepts the visitor. </summary>
        /// <param name="visitor"> Prerequisite visitor. </param>
        public override void Accept(IPrerequisiteVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            // VisitEnter returning false skips both the base visit and VisitLeave, so Enter and
            // Leave stay paired.
            if (visitor.VisitEnter<TKey, TPrerequisite>(this))
            {
                // The base visit raises the unkeyed Enter/Leave pair inside the keyed one.
                base.Accept(visitor);
                visitor.VisitLeave<TKey, TPrerequisite>(this);
            }
        }

        #endregion

        #region object Members

        /// <summary> Returns a string that represents the current object. </summary>
        /// <returns> A string that represents the current object. </returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "[Key = {0}, {1}]", Key, GetType().Format());
        }

        #endregion
    }
}
