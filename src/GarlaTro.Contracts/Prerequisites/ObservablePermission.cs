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
    /// <summary> Represents the observable permission. </summary>
    /// <typeparam name="TKey"> Type of prerequisite key. </typeparam>
    [Serializable]
    [DataContract(Name = "ObservablePermission")]
    [ImmutableObject(true)]
    public class ObservablePermission<TKey> : KeyedPrerequisite<TKey, IObservable<Boolean>>
    {
        /// <summary> Initializes a new instance of the ObservablePermission class. </summary>
        public ObservablePermission()
        {
        }

        /// <summary> Initializes a new instance of the ObservablePermission class. </summary>
        public ObservablePermission(TKey key)
            : base(key)
        {
        }

        /// <summary> Initializes a new instance of the ObservablePermission class. </summary>
        public ObservablePermission(TKey key, PrerequisiteOptions options)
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
