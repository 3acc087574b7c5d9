using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    /// <summary>
    /// A local factory context.
    /// </summary>
    public interface IFactoryContext
    {
        /// <summary>
        /// Gets the value identified by the specified parameter name.
        /// </summary>
        /// <typeparam name="T">The valuetype.</typeparam>
        /// <param name="parameterName">The parameter name</param>
        /// <returns>the parameter value.</returns>
        /// <exception cref="KeyedPrerequisiteLookupException">
        /// Is thrown, when the parameter could not be lookup.
        /// </exception>
        T GetParameterValue<T>(string parameterName);

        /// <summary>
        /// Gets the value for the specified pre-requisite.
        /// </summary>
        /// <typeparam name="T">The valuetype.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <returns>the pre-requisite value.</returns>
        /// <exception cref="KeyedPrerequisiteLookupException">
        /// Is thrown, when the pre-requisite could not be lookup.
        /// </exception>
        T GetParameterValue<T>(Prerequisite<T> prerequisite);
    }
}
