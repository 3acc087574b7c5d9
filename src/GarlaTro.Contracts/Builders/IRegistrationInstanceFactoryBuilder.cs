using System.Collections.Generic;
using BrariVan.Common;
using GarlaTro.Contracts.Builders.RegistrationInstanceBuilders;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Builders
{
    /// <summary>
    /// Defines a builder for the instance factory of a registration.
    /// </summary>
    /// <typeparam name="TImplementation">The type of the implementation.</typeparam>
    internal interface IRegistrationInstanceFactoryBuilder<out TImplementation> : IRegistrationInstanceBuilder
    {
        /// <summary>
        /// Gets the instance pre-requisites.
        /// </summary>
        IEnumerable<RequiredPrerequisite> InstancePrerequisites { get; }

        /// <summary>
        /// Gets the instance factory.
        /// </summary>
        IFactory<IFactoryContext, TImplementation> InstanceFactory { get; }

        /// <summary>
        /// Binds the specified parameter to the value of the same name.
        /// </summary>
        /// <typeparam name="T">The parameter type.</typeparam>
        /// <param name="parameterName">The parameter name.</param>
        void WithParameter<T>(string parameterName);

        /// <summary>
        /// Builds the instance factory.
        /// </summary>
        void Build();
    }
}
