using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    /// <summary>
    ///     Prerequisite with specific value.
    /// </summary>
    /// <typeparam name="T">
    ///     The type of the prerequisite's value.
    /// </typeparam>
    [Serializable]
    [ImmutableObject(true)]
    [DataContract(Name = "InjectionPrerequisite")]
    public sealed class InjectionPrerequisite<T> : KeyedPrerequisite<String, T>
    {
        #region Public Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="InjectionPrerequisite{T}" /> class.
        /// </summary>
        public InjectionPrerequisite()
            : this(null)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="InjectionPrerequisite{T}" /> class.
        /// </summary>
        public InjectionPrerequisite(String key)
            : base(key, PrerequisiteOptions.None)
        {
        }

        #endregion

        #region Private Methods

        /// <summary>Converts the instance of this type into an instance of <see cref="T:GarlaTro.Contracts.Prerequisites.BasePrerequisite" />.</summary>
        /// <returns>
        ///     An instance of <see cref="T:GarlaTro.Contracts.Prerequisites.BasePrerequisite" />,
        ///     that provides an alternative identity of this instance's data in which the prerequisite is
        ///     identified by its type only.
        /// </returns>
        protected override BasePrerequisite ConvertToProviderKey()
        {
            // Every injection prerequisite maps to the same provider key, an unkeyed
            // InjectionPrerequisite<object>, so the key and the type argument T play no part in
            // the provider identity.
            return new InjectionPrerequisite<object>();
        }

        #endregion
    }
}
