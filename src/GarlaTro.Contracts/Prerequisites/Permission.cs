using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using BrariVan.Common;
using System.Diagnostics.CodeAnalysis;
#if !NET_PROJECT
using System.Runtime.Serialization.Formatters;
#endif

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary> Represents the permission. </summary>
    /// <typeparam name="TKey"> Type of prerequisite key. </typeparam>
    [Serializable]
    [DataContract(Name = "Permission")]
    [ImmutableObject(true)]
    public class Permission<TKey> : KeyedPrerequisite<TKey, Boolean>
    {
        /// <summary> Initializes a new instance of the Permission class. </summary>
        public Permission()
        {
        }

        /// <summary> Initializes a new instance of the Permission class. </summary>
        public Permission(TKey key)
            : base(key)
        {
        }

        /// <summary> Initializes a new instance of the Permission class. </summary>
        public Permission(TKey key, PrerequisiteOptions options)
            : base(key, options)
        {
        }

        #region Prerequisite Members

        /// <summary> Accepts the visitor. </summary>
        /// <param name="visitor"> Prerequisite visitor. </param>
        public override void Accept(IPrerequisiteVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            if (visitor.VisitEnter(this))
            {
                base.Accept(visitor);
                visitor.VisitLeave(this);
            }
        }

        #endregion
    }
}
