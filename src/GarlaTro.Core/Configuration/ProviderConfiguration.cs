using System.Collections.Generic;
using BrariVan.Common;
using GarlaTro.Contracts.Configuration;

namespace GarlaTro.Core.Configuration
{
    /// <summary>
    /// Holds one provider's type name and the contexts and interceptors attached to it. The name is
    /// checked by Guard and then stored together with the collections.
    /// </summary>
    internal class ProviderConfiguration : IProviderConfiguration
    {
        /// <summary>
        /// Passes empty arrays, giving a provider with no contexts or interceptors.
        /// </summary>
        public ProviderConfiguration(string typeName)
            : this(typeName, new IContextConfiguration[0], new IInterceptorConfiguration[0])
        {}

        public ProviderConfiguration(string typeName, IEnumerable<IContextConfiguration> contexts, IEnumerable<IInterceptorConfiguration> interceptors)
        {
            Guard.ArgumentIsNotEmpty(typeName, "typeName");
            Guard.IsNotNull(contexts);
            Guard.IsNotNull(interceptors);

            TypeName = typeName;
            Contexts = contexts;
            Interceptors = interceptors;
        }

        public string TypeName { get; private set; }
        public IEnumerable<IContextConfiguration> Contexts { get; private set; }

        public IEnumerable<IInterceptorConfiguration> Interceptors { get; private set; }
    }
}
