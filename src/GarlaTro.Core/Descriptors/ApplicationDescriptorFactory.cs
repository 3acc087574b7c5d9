/*
 * Builds an application descriptor from configuration, turning each configured type name into a
 * provider, interceptor or context provider instance. Each instance is created on a task started
 * through the injected TaskFactory, and all creations in a loop start before any result is read.
 * The sequences handed to the descriptors are lazy: they wait on each task when enumerated. So a
 * failed creation surfaces during enumeration rather than inside Create.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Common.Extensions;

using GarlaTro.Contracts;
using GarlaTro.Contracts.Configuration;
using GarlaTro.Contracts.Descriptors;

namespace GarlaTro.Core.Descriptors
{
    internal sealed class ApplicationDescriptorFactory : IFactory<IApplicationConfiguration, IApplicationDescriptor>
    {
        private readonly IProviderFactory _providerFactory;
        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// Uses ProviderFactory.Default to turn type names into instances.
        /// </summary>
        public ApplicationDescriptorFactory(TaskFactory taskFactory): this(ProviderFactory.Default, taskFactory)
        {
        }

        public ApplicationDescriptorFactory(IProviderFactory providerFactory, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
            Guard.ArgumentIsNotNull(providerFactory, "providerFactory");

            _providerFactory = providerFactory;
            _taskFactory = taskFactory;
        }

        /// <summary>
        /// Only modules and their providers get context providers and interceptors; the application
        /// level always receives empty sequences here.
        /// </summary>
        public IApplicationDescriptor Create(IApplicationConfiguration configuration)
        {
            Guard.ArgumentIsNotNull(configuration, "configuration");

            return new ApplicationDescriptor(
                configuration.Source,
                ReadModuleDescriptors(configuration.Modules),
                Enumerable.Empty<IMetadataContextProvider>(),
                Enumerable.Empty<IMetadataInterceptor>());
        }

        /// <summary>
        /// Lazy iterator over a task list that is already built. Enumeration waits on each task in
        /// turn, and enumerating again returns the same instances because the tasks are not
        /// recreated. A faulted task makes Result throw an AggregateException during enumeration.
        /// </summary>
        private static IEnumerable<T> ToTaskResults<T>(IEnumerable<Task<T>> tasks)
        {
            foreach (Task<T> task in tasks)
            {
                yield return task.Result;
            }
        }

        /// <summary>
        /// The module list is built eagerly, but each module's inner sequences stay lazy.
        /// </summary>
        private IEnumerable<IModuleDescriptor> ReadModuleDescriptors(
            IEnumerable<IModuleConfiguration> moduleConfigurations)
        {
            List<IModuleDescriptor> list = new List<IModuleDescriptor>();

            foreach (IModuleConfiguration moduleConfiguration in moduleConfigurations)
            {
                IModuleDescriptor moduleDescriptor = new ModuleDescriptor(
                    moduleConfiguration.Source,
                    ReadMetadataProviderDescriptors(moduleConfiguration.Metadata),
                    ReadMetadataContextProviders(moduleConfiguration.Contexts),
                    ReadMetadataInterceptors(moduleConfiguration.Interceptors));

                list.Add(moduleDescriptor);
            }

            return list;
        }

        private IEnumerable<IMetadataProviderDescriptor> ReadMetadataProviderDescriptors(
            IEnumerable<IProviderConfiguration> providerConfigurations)
        {
            // All descriptor tasks start inside the loop before ToTaskResults reads any of them.
            List<Task<MetadataProviderDescriptor>> tasks = new List<Task<MetadataProviderDescriptor>>();

            foreach (IProviderConfiguration providerConfiguration in providerConfigurations)
            {
                // Despite the names, these are lazy sequences whose creation tasks are already
                // running. Each provider descriptor receives them through its continuation.
                IEnumerable<IMetadataInterceptor> interceptorsTask =
                    ReadMetadataInterceptors(providerConfiguration.Interceptors);
                IEnumerable<IMetadataContextProvider> contextsTask =
                    ReadMetadataContextProviders(providerConfiguration.Contexts);

                // The continuation wraps the created provider; if creation fails, providerTask.Result
                // rethrows and the descriptor task faults too.
                Task<MetadataProviderDescriptor> task = CreateProviderAsync<IMetadataProvider>(
                    providerConfiguration.TypeName)
                    .ContinueWith(providerTask =>
                        new MetadataProviderDescriptor(providerTask.Result, contextsTask, interceptorsTask),
                        _taskFactory);

                tasks.Add(task);
            }

            return ToTaskResults(tasks);
        }

        private IEnumerable<IMetadataInterceptor> ReadMetadataInterceptors(
            IEnumerable<IInterceptorConfiguration> interceptorConfigurations)
        {
            return CreateProviders<IMetadataInterceptor>(
                interceptorConfigurations.Select(configuration => configuration.TypeName));
        }

        private IEnumerable<IMetadataContextProvider> ReadMetadataContextProviders(
            IEnumerable<IContextConfiguration> contextConfigurations)
        {
            return CreateProviders<IMetadataContextProvider>(
                contextConfigurations.Select(configuration => configuration.TypeName));
        }

        /// <summary>
        /// Starts one task per type name before returning, so the creations run concurrently; the
        /// returned sequence only waits for them.
        /// </summary>
        private IEnumerable<TProvider> CreateProviders<TProvider>(IEnumerable<string> providerTypeNames)
        {
            List<Task<TProvider>> tasks = new List<Task<TProvider>>();

            foreach (string typeName in providerTypeNames)
            {
                tasks.Add(CreateProviderAsync<TProvider>(typeName));
            }

            return ToTaskResults(tasks);
        }

        /// <summary>
        /// The type name is passed in as task state and cast back to string inside the delegate.
        /// </summary>
        private Task<TProvider> CreateProviderAsync<TProvider>(string providerTypeName)
        {
            //-V3080
            return _taskFactory.StartNew(
                state => _providerFactory.Create<TProvider>((string) state), providerTypeName);
        }
    }
}
