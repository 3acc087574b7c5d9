/*
 * Supplies the base adapter with its value source by forwarding GetValueAsync to a wrapped
 * IPrerequisiteProvider<TPrerequisite>, and passes the background scheduler on to the base
 * constructor.
 */
namespace GarlaTro.Core.Providers
{
    using System.Threading.Tasks;
    using BrariVan.Common;
    using Contracts.Prerequisites;

    internal sealed class PrerequisiteProviderAdapter<TPrerequisite> : BasePrerequisiteProviderAdapter<TPrerequisite>
    {
        #region Fields

        private readonly IPrerequisiteProvider<TPrerequisite> _provider;

        #endregion

        #region Constructors and Destructors

        public PrerequisiteProviderAdapter(IPrerequisiteProvider<TPrerequisite> provider, TaskScheduler backgroundTaskScheduler)
            : base(backgroundTaskScheduler)
        {
            provider.ArgumentIsNotNull("provider");
            _provider = provider;
        }

        #endregion

        #region Methods

        protected override Task<TPrerequisite> GetValueAsync(IPrerequisite prerequisite)
        {
            // The provider's task is returned as given, with no wrapping or waiting.
            return _provider.GetValueAsync(prerequisite);
        }

        #endregion
    }
}
