/*
 * Holds one application configuration: its source string and the list of module configurations.
 * Both arguments are checked with Guard.ArgumentIsNotNull, and the list is stored as the reference
 * the caller passed.
 */
using System.Collections.Generic;

using GarlaTro.Contracts.Configuration;
using GarlaTro.Contracts;
using BrariVan.Common;

namespace GarlaTro.Core.Configuration
{
    internal class ApplicationConfiguration : IApplicationConfiguration
    {
        public ApplicationConfiguration(string source, IList<IModuleConfiguration> modules)
        {
            Guard.ArgumentIsNotNull(modules, "modules");
            Guard.ArgumentIsNotNull(source, "source");

            Source = source;
            Modules = modules;
        }

        public string Source { get; private set; }

        public IList<IModuleConfiguration> Modules { get; private set; }
    }
}
