/*
 * Turns an opened exe configuration into the application's configuration tree. It takes the single
 * ApplicationSection and opens each listed module file relative to a base directory. From each
 * module file it takes the single ModuleSection and converts its provider, context and interceptor
 * elements into configuration objects. The reader keeps only the root configuration and the base
 * directory, so module files are opened again on every Read. A missing module file raises
 * FileNotFoundException, and zero or several sections of the expected type make Single throw.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using BrariVan.Common;
using GarlaTro.Configuration;
using GarlaTro.Contracts.Configuration;

namespace GarlaTro.Core.Configuration
{
    public sealed class ConfigurationReader : IConfigurationReader
    {
        private readonly string _configurationBaseDirectory;
        private readonly System.Configuration.Configuration _configuration;

        /// <summary>
        /// The root file's own directory becomes the base for module paths. The file must exist, or
        /// FileNotFoundException is thrown before anything is opened.
        /// </summary>
        public ConfigurationReader(string rootConfigFile)
        {
            Guard.ArgumentIsNotEmpty(rootConfigFile, "rootConfigFile");

            GuardFileExists(rootConfigFile);

            _configurationBaseDirectory = Path.GetDirectoryName(rootConfigFile);
            _configuration = LoadConfiguration(rootConfigFile);
        }

        /// <summary>
        /// Takes an already opened configuration and an explicit base directory, as
        /// ApplicationConfigurationFactory does.
        /// </summary>
        public ConfigurationReader(System.Configuration.Configuration configuration, string configurationBaseDirectory)
        {
            Guard.ArgumentIsNotNull(configuration, "configuration");
            Guard.ArgumentIsNotNull(configurationBaseDirectory, "configurationBaseDirectory");

            _configuration = configuration;
            _configurationBaseDirectory = configurationBaseDirectory;
        }

        #region Implementation of IConfigurationReader

        public IApplicationConfiguration Read()
        {
            var applicationSection = GetSection<ApplicationSection>(_configuration);
            return CreateApplication(applicationSection);
        }

        #endregion

        private static IEnumerable<IContextConfiguration> CreateContexts(ICollection<ContextElement> contexts)
        {
            var result = new List<IContextConfiguration>(contexts.Count);
            foreach (var context in contexts)
            {
                var configuration = new ContextConfiguration(context.Type);

                result.Add(configuration);
            }

            return result;
        }

        private static IEnumerable<IInterceptorConfiguration> CreateInterceptors(ICollection<InterceptorElement> interceptors)
        {
            var result = new List<IInterceptorConfiguration>(interceptors.Count);
            foreach (var interceptor in interceptors)
            {
                var configuration = new InterceptorConfiguration(interceptor.Type);

                result.Add(configuration);
            }

            return result;
        }

        /// <summary>
        /// Each provider gets its own contexts and interceptors, built with the same helpers used
        /// at module level.
        /// </summary>
        private static IList<IProviderConfiguration> CreateProviders(ICollection<ProviderConfigurationElement> providers)
        {
            var result = new List<IProviderConfiguration>(providers.Count);
            foreach (var provider in providers)
            {
                var contexts = CreateContexts(provider.Contexts);
                var interceptors = CreateInterceptors(provider.Interceptors);
                var configuration = new ProviderConfiguration(provider.Type, contexts, interceptors);

                result.Add(configuration);
            }

            return result;
        }

        private static IEnumerable<TSection> GetSections<TSection>(System.Configuration.Configuration configuration)
            where TSection : ConfigurationSection
        {
            return configuration.Sections.OfType<TSection>();
        }

        private static TSection GetSection<TSection>(System.Configuration.Configuration configuration)
            where TSection : ConfigurationSection
        {
            // Enumerable.Single requires exactly one section of this type; none or several throw
            // InvalidOperationException.
            return GetSections<TSection>(configuration).Single();
        }

        private static void GuardFileExists(string configFile)
        {
            if (!File.Exists(configFile))
            {
                throw new FileNotFoundException(configFile);
            }
        }

        private static System.Configuration.Configuration LoadConfiguration(string configFile)
        {
            var fileMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = configFile
            };

            return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
        }

        private IApplicationConfiguration CreateApplication(ApplicationSection applicationSection)
        {
            var modules = new List<IModuleConfiguration>();            

            foreach (ModuleElement element in applicationSection.Modules)
            {
                var module = CreateModule(element.File);

                modules.Add(module);
            }

            // The application records the root file's FilePath, while each module keeps the name
            // written in its ModuleElement rather than the resolved path.
            return new ApplicationConfiguration(_configuration.FilePath, modules);
        }

        private IModuleConfiguration CreateModule(string configFile)
        {
            // The name is resolved against the base directory, that file is opened, and its one
            // ModuleSection is read before any elements are converted.
            var moduleSection = GetSection<ModuleSection>(LoadConfiguration(LocateStrategy(configFile)));
            var providers = CreateProviders(moduleSection.Metadata);
            var contexts = CreateContexts(moduleSection.Contexts);
            var interceptors = CreateInterceptors(moduleSection.Interceptors);
            var configuration = new ModuleConfiguration(configFile, providers, contexts, interceptors);
            
            return configuration;
        }

        private string LocateStrategy(string configFile)
        {
            string resultPath;

            if (LocateInTheSameFolder(configFile, out resultPath))
            {
                return resultPath;
            }

            // Only the same-folder lookup is tried; when it fails, the exception carries the name
            // as written.
            throw new FileNotFoundException(string.Format("Cannot find module configuration file '{0}'.", configFile), configFile);
        }

        private bool LocateInTheSameFolder(string configFile, out string resultPath)
        {
            // Example: base "C:\App" and "Modules\Sales.config" give
            // "C:\App\Modules\Sales.config"; Path.Combine returns a rooted configFile unchanged.
            resultPath = Path.Combine(_configurationBaseDirectory, configFile);

            return File.Exists(resultPath);
        }
    }
}
