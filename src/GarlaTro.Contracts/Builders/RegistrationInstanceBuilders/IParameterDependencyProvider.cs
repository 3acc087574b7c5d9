using System.Reflection;

namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    /// <summary>
    /// Provides parameter depdendencies from a constructor parameter.
    /// </summary>
    internal interface IParameterDependencyProvider
    {
        /// <summary>
        /// Gets a parameter dependency bound to the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The parameter dependency information</returns>
        IParameterDependency GetParameterDependency(ParameterInfo parameter);
    }
}
