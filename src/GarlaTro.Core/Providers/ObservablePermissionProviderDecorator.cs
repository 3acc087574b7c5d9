/*
 * Forwards every call to an inner provider after passing the prerequisite to ArgumentIsNotNull,
 * except for the observable calls. For those, the inner provider's value is requested as an
 * IObservable<T> and flattened, so each value it emits is itself a stream whose items are passed
 * on. ObservePermission builds on that flattened stream.
 */
namespace GarlaTro.Core.Providers
{
    using System;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using BrariVan.Common;
    using Contracts.Prerequisites;

    internal sealed class ObservablePermissionProviderDecorator : IPrerequisiteProviderDecorator
    {
        #region Fields

        private readonly IPrerequisiteProviderDecorator _provider;

        #endregion

        #region Constructors and Destructors

        public ObservablePermissionProviderDecorator(IPrerequisiteProviderDecorator provider)
        {
            provider.ArgumentIsNotNull("provider");
            _provider = provider;
        }

        #endregion

        #region Public Methods

        public bool GetIsFaulted(BasePrerequisite prerequisite)
        {
            prerequisite.ArgumentIsNotNull("prerequisite");
            return _provider.GetIsFaulted(prerequisite);
        }

        public Task<bool> GetIsFaultedAsync(BasePrerequisite prerequisite)
        {
            prerequisite.ArgumentIsNotNull("prerequisite");
            return _provider.GetIsFaultedAsync(prerequisite);
        }

        public Task<bool> GetIsPermittedAsync(BasePrerequisite prerequisite)
        {
            prerequisite.ArgumentIsNotNull("prerequisite");
            return _provider.GetIsPermittedAsync(prerequisite);
        }

        public bool GetIsPermitted(BasePrerequisite prerequisite)
        {
            prerequisite.ArgumentIsNotNull("prerequisite");
            return _provider.GetIsPermitted(prerequisite);
        }

        public IObservable<bool> ObservePermission(BasePrerequisite prerequisite)
        {
            prerequisite.ArgumentIsNotNull("prerequisite");
            // An error in the flattened stream, whether from the inner provider or from a stream
            // it supplied, becomes a single false followed by completion.
            return
                ObserveValue<bool>(prerequisite)
                .Catch((Exception error) => Observable.Return(false));
        }

        public Task<T> GetValueAsync<T>(BasePrerequisite prerequisite)
        {
            prerequisite.ArgumentIsNotNull("prerequisite");
            return _provider.GetValueAsync<T>(prerequisite);
        }

        public T GetValue<T>(BasePrerequisite prerequisite)
        {
            prerequisite.ArgumentIsNotNull("prerequisite");
            return _provider.GetValue<T>(prerequisite);
        }

        public IObservable<T> ObserveValue<T>(BasePrerequisite prerequisite)
        {
            prerequisite.ArgumentIsNotNull("prerequisite");
            // SelectMany merges every inner observable the provider emits, so items from an
            // earlier stream keep arriving after a later one appears.
            return _provider.ObserveValue<IObservable<T>>(prerequisite).SelectMany(observable => observable);
        }

        #endregion
    }
}
