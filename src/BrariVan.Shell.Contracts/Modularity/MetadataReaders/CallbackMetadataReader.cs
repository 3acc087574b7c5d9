namespace BrariVan.Shell.Contracts.Modularity.MetadataReaders
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using BrariVan.Common;
    using BrariVan.Shell.Contracts.Modularity.Metadata;

    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    /// A metadata reader that collects the callback component metadata
    /// </summary>
    public sealed class CallbackMetadataReader : BaseShallowMetadataVisitor
    {
        /// <summary>
        /// A shared empty array is returned when nothing was collected, so callers get a non-null
        /// result without a new allocation.
        /// </summary>
        private static readonly Task<IUiComponentHandler>[] Empty = new Task<IUiComponentHandler>[0];
        private readonly List<Prerequisite<IUiComponentHandler>> _prerequisites = new List<Prerequisite<IUiComponentHandler>>(); 

        /// <summary>
        /// Gets the collected prerequisites for the callback handlers
        /// </summary>
        public IEnumerable<Prerequisite<IUiComponentHandler>> Prerequisites
        {
            get
            {
                return _prerequisites;
            }
        }

        /// <summary>
        /// Retrieves an array of asynchronous results for the collected prerequisites
        /// </summary>
        /// <param name="repository">
        /// The repository.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/> array.
        /// </returns>
        public Task<IUiComponentHandler>[] GetHandlersAsync(IPrerequisiteRepository repository)
        {
            Guard.ArgumentIsNotNull(repository, "repository");

            // With no callback metadata visited, the shared empty array is returned; callers must
            // not write into it.
            if (_prerequisites.Count == 0)
            {
                return Empty;
            }

            Task<IUiComponentHandler>[] tasks = new Task<IUiComponentHandler>[_prerequisites.Count];

            // Tasks keep the order in which the callback metadata was visited, one per
            // prerequisite, including duplicates.
            for (int i = 0; i < _prerequisites.Count; i++)
            {
                tasks[i] = repository.GetValueAsync(_prerequisites[i]);
            }

            return tasks;
        }

        /// <inheritdoc />
        public override void Visit(CallbackMetadata metadata)
        {
            _prerequisites.Add(metadata.Prerequisite);
        }
    }
}
