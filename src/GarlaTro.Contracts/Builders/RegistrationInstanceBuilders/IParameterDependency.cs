using System;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    /// <summary>
    /// Describes a depdendency of a certain parameter type in a registration
    /// constructor.
    /// </summary>
    /// <remakrs>
    /// This interface doesn't provide the specified parameter name, because
    /// the name is not relevant for initializing the constructor parameters related
    /// to this registration.
    /// </remakrs>
    public interface IParameterDependency
    {
        /// <summary>
        /// Gets the type of the value used as a parameter value.
        /// </summary>
        Type ParameterType { get; }

        /// <summary>
        /// Gets the dependent value for the specified instance context.
        /// </summary>
        /// <param name="context">The local context.</param>
        /// <returns>the dependent value, which is bound to the local context.</returns>
        /// <exception cref="KeyedPrerequisiteLookupException">
        /// Is thrown, when the pre-requisite could not be lookup.
        /// </exception>
        object Get(IFactoryContext context);

        /// <summary>
        /// Gets the dependent value.
        /// </summary>
        /// <typeparam name="T">The valuetype.</typeparam>
        /// <param name="context">The context.</param>
        /// <returns>the dependent value, which is bound to the local context.</returns>
        /// <exception cref="KeyedPrerequisiteLookupException">
        /// Is thrown, when the pre-requisite could not be lookup.
        /// </exception>
        T GetValue<T>(IFactoryContext context);

        /// <summary>
        /// Determines whether this dependency is related to a specific pre-requisite
        /// and outputs the related pre-requisite.
        /// </summary>
        /// <param name="prerequisite">The pre-requisite.</param>
        /// <returns>True, if the pre-requisite is available, otherwise, false.</returns>
        bool TryGetPrerequisite(out BasePrerequisite prerequisite);
    }
}
