using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Represents a prerequisite who's value is provided by (multiple) provider(s).
    /// </summary>
    [DataContract(Name = "EmptyPrerequisite")]
    [ImmutableObject(true)]
    [Serializable]
    public sealed class EmptyPrerequisite : Prerequisite<object>
    {
        /// <summary>
        /// The multiple prerequisite.
        /// </summary>
        public static readonly EmptyPrerequisite Value = new EmptyPrerequisite();

        /// <summary>
        /// The empty prerequisites.
        /// </summary>
        public static readonly IEnumerable<BasePrerequisite> Values = new EmptyPrerequisite[] { Value };

        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyPrerequisite"/> class.
        /// </summary>
        public EmptyPrerequisite()
            : base(PrerequisiteOptions.Multiple)
        {
        }
    }
}
