using System;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    /// <summary>
    /// A repository factory context.
    /// </summary>
    /// <seealso cref="IFactoryContext"/>
    internal sealed class RepositoryFactoryContext : IFactoryContext
    {
        private readonly IPrerequisiteRepository _repository;

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoryFactoryContext"/> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        public RepositoryFactoryContext(IPrerequisiteRepository repository)
        {
            Guard.ArgumentIsNotNull(repository, nameof(repository));

            _repository = repository;
        }

        /// <inheritdoc/>
        public T GetParameterValue<T>(string parameterName)
        {
            // Name-based lookup always throws in this context; only prerequisite lookups reach the
            // repository.
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public T GetParameterValue<T>(Prerequisite<T> prerequisite)
        {
            // This performs the synchronous repository lookup, so the repository's rule on the
            // synchronization context applies.
            return _repository.GetValue(prerequisite);
        }
    }
}
