/*
 * Supplies values to the async base adapter from a keyed provider. Prerequisites implementing
 * IKeyedPrerequisite<TKey> are passed on to it, and any other prerequisite gets a faulted task
 * carrying PrerequisiteProviderException with that prerequisite's runtime type.
 */
using System.Threading.Tasks;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;
using BrariVan.Common.Extensions;

namespace GarlaTro.Core.Providers
{
    /// <summary>
    /// Adapter for <see cref="IPrerequisiteProvider"/> on <see cref="IKeyedPrerequisiteProvider{TKey,TPrerequisite}"/>
    /// </summary>
    internal sealed class KeyedPrerequisiteProviderAdapter<TKey, TPrerequisite> : BasePrerequisiteProviderAdapter<TPrerequisite>
    {
        #region Fields

        private readonly IKeyedPrerequisiteProvider<TKey, TPrerequisite> _provider;

        #endregion

        #region Constructors

        public KeyedPrerequisiteProviderAdapter(IKeyedPrerequisiteProvider<TKey, TPrerequisite> provider, TaskScheduler backgroundTaskScheduler) : base(backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(provider, "provider");

            _provider = provider;
        }

        #endregion

        #region Invokers

        protected override Task<TPrerequisite> GetValueAsync(IPrerequisite prerequisite)
        {
            // The as cast gives null for a prerequisite that does not implement the keyed
            // interface for this TKey, which selects the failure path below.
            IKeyedPrerequisite<TKey> keyedPrerequisite = prerequisite as IKeyedPrerequisite<TKey>;

            if (keyedPrerequisite != null)
            {
                return _provider.GetValueAsync(keyedPrerequisite);
            }

            // Fails through the task rather than by throwing, which the base adapter's permission
            // methods turn into false.
            return ThreadingExtensions.FromException<TPrerequisite>(new PrerequisiteProviderException(prerequisite.GetType()));
        }


        #endregion
    }
}
