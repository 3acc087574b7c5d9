/*
 * Reads a single prerequisite's value from a repository and opens the context scope's default
 * scope around each read. KeyedPrerequisiteValueProvider derives from this class and reuses its
 * three protected accessors.
 */
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;

namespace GarlaTro.Core.Prerequisites
{
    internal class PrerequisiteValueProvider<T> : IPrerequisiteValueProvider<T>
    {
        private readonly IPrerequisiteRepository _repository;
        private readonly Prerequisite<T> _prerequisite;
        private readonly IInstanceContextScope _contextScope;

        /// <summary>
        /// All three arguments are required; the guards throw before any field is set.
        /// </summary>
        public PrerequisiteValueProvider(IPrerequisiteRepository repository, Prerequisite<T> prerequisite, IInstanceContextScope contextScope)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");
            Guard.ArgumentIsNotNull(contextScope, "contextScope");

            _repository = repository;
            _prerequisite = prerequisite;
            _contextScope = contextScope;
        }

        protected IPrerequisiteRepository Repository
        {
            get { return _repository; }
        }

        protected Prerequisite<T> Prerequisite
        {
            get { return _prerequisite; }
        }

        protected IInstanceContextScope ContextScope
        {
            get { return _contextScope; }
        }

        public T Get()
        {
            // The using block disposes the default scope as soon as the repository returns, so the
            // value is read inside that scope.
            using (ContextScope.BeginDefaultScope())
            {
                return Repository.GetValue(Prerequisite);
            }
        }

        public Task<T> GetAsync()
        {
            // The scope is disposed once GetValueAsync returns its task, so any work of that task
            // that runs later runs after disposal.
            using (ContextScope.BeginDefaultScope())
            {
                return Repository.GetValueAsync(Prerequisite);
            }
        }
    }
}
