using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary> Represents the prerequisite without an explicit key. </summary>
    /// <typeparam name="TPrerequisite"> Type of the prerequisite. </typeparam>
    [Serializable]
    [DataContract(Name = "Prerequisite")]
    [ImmutableObject(true)]
    public class Prerequisite<TPrerequisite> : BasePrerequisite
    {
        /// <summary> Initializes a new instance of the Prerequisite{TPrerequisite} class. </summary>
        public Prerequisite()
            : this(PrerequisiteOptions.None)
        {
        }

        /// <summary> Initializes a new instance of the Prerequisite{TPrerequisite} class with prerequisite wrapper. </summary>
        /// <param name="options">
        /// The prerequisite options.
        /// </param>
        public Prerequisite(PrerequisiteOptions options)
            : base(typeof(TPrerequisite), options)
        {
        }

        #region BasePrerequisite Members

        /// <summary> Accepts the visitor. </summary>
        /// <param name="visitor">
        /// The prerequisite visitor.
        /// </param>
        public override void Accept(IPrerequisiteVisitor visitor)
        {
            // A plain prerequisite has no children, so the visitor sees only the Enter/Leave pair.
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            // VisitLeave is raised only when VisitEnter returned true.
            if (visitor.VisitEnter(this))
            {
                visitor.VisitLeave(this);
            }
        }

        #endregion

        #region object Members

        /// <summary> Returns a string that represents the current object. </summary>
        /// <returns> A string that represents the current object. </returns>
        public override string ToString()
        {
            // The text form is just the formatted runtime type, so two instances with different
            // options print the same.
            return GetType().Format();
        }

        #endregion
    }
}
