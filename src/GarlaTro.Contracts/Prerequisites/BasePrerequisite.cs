/*
 * Forms the leaf of a prerequisite expression: a required type plus options, compared by value.
 * Equals and GetHashCode are sealed and compare runtime type, options with UseOnce cleared, and
 * prerequisite type, then defer to EqualsCore and GetHashCodeCore so subclasses can add their own
 * fields. Expression visitors see the leaf through a single Visit call, while metadata visitors
 * get an enter/leave pair around AcceptCore. ToProviderKey maps an instance to the prerequisite
 * used to find its provider, which by default is the instance itself.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Common.Helpers;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    [DataContract]
    [ImmutableObject(true)]
    [Serializable]
    public abstract class BasePrerequisite : BasePrerequisiteExpression, IPrerequisite, IEquatable<IPrerequisite>, IEquatable<BasePrerequisite>
    {
        [DataMember(Name = "type", IsRequired = true, Order = 1)]
        private readonly Type _prerequisiteType;

        [DataMember(Name = "options", IsRequired = true, Order = 2)]
        private readonly PrerequisiteOptions _options;

        /// <summary>
        /// Initializes a new instance of the <see cref="BasePrerequisite"/> class.
        /// </summary>
        /// <param name="prerequisiteType">Type of the prerequisite.</param>
        /// <param name="options">The prerequisite options.</param>
        internal BasePrerequisite(Type prerequisiteType, PrerequisiteOptions options)
        {
            // Options are not checked; only the type must be present.
            Guard.ArgumentIsNotNull(prerequisiteType, "prerequisiteType");

            _prerequisiteType = prerequisiteType;
            _options = options;
        }

        #region IPrerequisite Members

        /// <summary>
        /// Gets the type of the prerequisite.
        /// </summary>
        public Type PrerequisiteType
        {
            get
            {
                return _prerequisiteType;
            }
        }

        /// <summary>
        /// Gets the prerequisite options.
        /// </summary>
        public PrerequisiteOptions Options
        {
            get
            {
                return _options;
            }
        }

        /// <summary>
        /// Accepts the prerequisite visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public abstract void Accept(IPrerequisiteVisitor visitor);

        #endregion

        #region IPrerequisiteExpression Members

        /// <summary>
        /// Accepts the visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public sealed override void Accept(IPrerequisiteExpressionVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");

            visitor.Visit(this);
        }

        #endregion

        #region IMetadata Members

        /// <summary>
        /// Accepts the visitor.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        public sealed override void Accept(IMetadataVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");

            // When VisitEnter returns false, neither AcceptCore nor VisitLeave runs, so the
            // visitor can skip this prerequisite's nested metadata.
            if (visitor.VisitEnter(this))
            {
                AcceptCore(visitor);
                visitor.VisitLeave(this);
            }
        }

        #endregion

        #region IEquatable<BasePrerequisite> Members

        public sealed override bool Equals(object obj)
        {
            return this.Equals(obj as BasePrerequisite);
        }

        public bool Equals(IPrerequisite other)
        {
            return this.Equals(other as BasePrerequisite);
        }

        public bool Equals(BasePrerequisite other)
        {
            // The GetType check runs before EqualsCore, so an override may cast other to its own
            // type. Example: two instances of one class and type whose options differ only by
            // UseOnce are equal.
            return (other != null) &&
                   GetType() == other.GetType() &&
                   Normalize(_options) == Normalize(other._options) &&
                   _prerequisiteType == other._prerequisiteType &&
                   EqualsCore(other);
        }

        public sealed override int GetHashCode()
        {
            // Uses the same normalized options as Equals, so the UseOnce flag cannot make equal
            // instances hash differently.
            return HashCodeHelper.GetHashCode(Normalize(_options), GetType(), this.GetHashCodeCore());
        }

        #endregion

        IPrerequisite IPrerequisite.ToProviderKey()
        {
            return this.ConvertToProviderKey();
        }

        public BasePrerequisite ToProviderKey()
        {
            return this.ConvertToProviderKey();
        }

        /// <summary>
        /// Subclasses with extra fields compare them here; runtime type, options and prerequisite
        /// type are already matched.
        /// </summary>
        protected virtual bool EqualsCore(BasePrerequisite other)
        {
            return true;
        }

        protected virtual int GetHashCodeCore()
        {
            return _prerequisiteType.GetHashCode();
        }

        /// <summary>
        /// Both ToProviderKey entry points route through this; subclasses can map many
        /// prerequisites to one shared key.
        /// </summary>
        protected virtual BasePrerequisite ConvertToProviderKey()
        {
            return this;
        }

        protected virtual void AcceptCore(IMetadataVisitor visitor)
        {
        }

        /// <summary>
        /// Clears only the UseOnce bits; every other flag still takes part in equality and hashing.
        /// </summary>
        private static PrerequisiteOptions Normalize(PrerequisiteOptions options)
        {
            return options & (~PrerequisiteOptions.UseOnce);
        }
    }
}
