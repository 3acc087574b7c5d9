using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    /// <summary>
    /// Defines a registration instance builder.
    /// </summary>
    public interface IRegistrationInstanceBuilder
    {
        /// <summary>
        /// Registers an override for a bound dynamic dependency. Bound means the dependency instance
        /// is provided by a <see cref="Prerequisite{T}"/> or <see cref="KeyedPrerequisite{TKey,T}"/>
        /// pre-requisite.
        /// </summary>
        /// <typeparam name="T">The parameter value type.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        void WithDependencyOverride<T>(Prerequisite<T> prerequisite);

        /// <summary>
        /// Registers an override for a bound dynamic dependency. Bound means the dependency instance
        /// is provided by a <see cref="Prerequisite{T}"/> or <see cref="KeyedPrerequisite{TKey,T}"/>
        /// pre-requisite.
        /// </summary>
        /// <typeparam name="T">The dependency type.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <param name="parameterName">The parameter name</param>
        void WithDependencyOverride<T>(Prerequisite<T> prerequisite, string parameterName);

        /// <summary>
        /// Registers an override for a static dependency value.
        /// </summary>
        /// <typeparam name="T">The dependency type.</typeparam>
        /// <param name="value">The dependency value.</param>
        void WithDependencyValue<T>(T value);

        /// <summary>
        /// Registers an override for a static dependency value.
        /// </summary>
        /// <typeparam name="T">The parameter type.</typeparam>
        /// <param name="value">The dependency value.</param>
        void WithDependencyValue<T>(T value, string parameterName);
    }
}
