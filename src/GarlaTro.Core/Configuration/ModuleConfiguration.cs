/*
 * Holds one module's configuration: the module name as written in the application section, its
 * providers, and module-level contexts and interceptors. The values are set once in the
 * constructor and exposed read-only.
 */
using System.Collections.Generic;
using BrariVan.Common;
using GarlaTro.Contracts.Configuration;

namespace GarlaTro.Core.Configuration
{
    internal class ModuleConfiguration : IModuleConfiguration
    {
        /// <summary>
        /// The shorter constructor supplies empty context and interceptor arrays, so those
        /// properties are never left null by this path.
        /// </summary>
        public ModuleConfiguration(string source, IEnumerable<IProviderConfiguration> metadata)
            : this(source, metadata, new IContextConfiguration[0], new IInterceptorConfiguration[0])
        {
        }

        public ModuleConfiguration(string source, IEnumerable<IProviderConfiguration> metadata, 
            IEnumerable<IContextConfiguration> contexts, IEnumerable<IInterceptorConfiguration> interceptors)
        {
            Guard.ArgumentIsNotEmpty(source, "source");
            Guard.IsNotNull(metadata);
            Guard.IsNotNull(contexts);
            Guard.IsNotNull(interceptors);

            Source = source;
            Metadata = metadata;
            Contexts = contexts;
            Interceptors = interceptors;
        }

        public string Source { get; private set; }
        public IEnumerable<IProviderConfiguration> Metadata { get; private set; }
        public IEnumerable<IContextConfiguration> Contexts { get; private set; }
        public IEnumerable<IInterceptorConfiguration> Interceptors { get; private set; }
    }
}
