/*
 * Resolves a keyed prerequisite for one key at a time. It reuses the repository, prerequisite and
 * scope held by PrerequisiteValueProvider, and pairs the prerequisite with the key in a
 * KeyedPrerequisiteWrapper before each lookup.
 */
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Prerequisites
{
    internal sealed class KeyedPrerequisiteValueProvider<TKey, TPrerequisite> : PrerequisiteValueProvider<TPrerequisite>, IKeyedPrerequisiteValueProvider<TKey, TPrerequisite>
    {
        private KeyedPrerequisite<TKey, TPrerequisite> KeyedPrerequisite
        {
            // The cast holds because the only constructor accepts a KeyedPrerequisite and passes
            // it up as Prerequisite.
            get { return ((KeyedPrerequisite<TKey, TPrerequisite>)Prerequisite); }
        }

        public KeyedPrerequisiteValueProvider(IPrerequisiteRepository repository, KeyedPrerequisite<TKey, TPrerequisite> prerequisite, IInstanceContextScope contextScope)
            : base(repository, prerequisite, contextScope)
        {
        }

        public TPrerequisite Get(TKey key)
        {
            using (ContextScope.BeginDefaultScope())
            {
                return Repository.GetValue(new KeyedPrerequisiteWrapper<TKey, TPrerequisite>(KeyedPrerequisite, key));
            }
        }

        public Task<TPrerequisite> GetAsync(TKey key)
        {
            // As in the base class, the default scope is disposed when GetValueAsync hands back
            // its task, not when that task completes.
            using (ContextScope.BeginDefaultScope())
            {
                return Repository.GetValueAsync(new KeyedPrerequisiteWrapper<TKey, TPrerequisite>(KeyedPrerequisite, key));
            }
        }
    }
}
