/*
 * Turns an inner provider's bool value into a permission answer in which any failure means not
 * permitted, across the synchronous, Task-based and observable forms. Faulted checks and plain
 * value queries are forwarded unchanged.
 */
namespace GarlaTro.Core.Providers
{
    using System;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using Contracts.Prerequisites;

    internal sealed class PermissionProviderDecorator : IPrerequisiteProviderDecorator
    {
        #region Fields

        private readonly IPrerequisiteProviderDecorator _provider;
        private readonly TaskScheduler _backgroundTaskScheduler;

        #endregion

        #region Constructors and Destructors

        public PermissionProviderDecorator(IPrerequisiteProviderDecorator provider, TaskScheduler backgroundTaskScheduler)
        {
            provider.ArgumentIsNotNull("provider");
            _provider = provider;
            // The scheduler is used only for the continuation in GetIsPermittedAsync.
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        #endregion

        #region Public Methods

        public Task<bool> GetIsPermittedAsync(BasePrerequisite prerequisite)
        {
            prerequisite.ArgumentIsNotNull("prerequisite");
            // The continuation yields true only when the value task ran without fault or
            // cancellation and returned true; checking Exception and IsCanceled first keeps Result
            // from being read on a failed task, so the lambda never rethrows.
            return _provider.GetValueAsync<bool>(prerequisite).ContinueSynchronouslyWith(task => task.Exception == null && !task.IsCanceled && task.Result, _backgroundTaskScheduler);
        }

        public bool GetIsPermitted(BasePrerequisite prerequisite)
        {
            prerequisite.ArgumentIsNotNull("prerequisite");
            try
            {
                // Any exception from the inner provider is caught and reported as false.
                return _provider.GetValue<bool>(prerequisite);
            }
            catch
            {
                return false;
            }
        }

        public IObservable<bool> ObservePermission(BasePrerequisite prerequisite)
        {
            prerequisite.ArgumentIsNotNull("prerequisite");
            // An error is replaced by one false, after which the stream completes, so subscribers
            // see a final denial instead of OnError.
            return
                _provider
                .ObserveValue<bool>(prerequisite)
                .Catch((Exception error) => Observable.Return(false));
        }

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
            return _provider.ObserveValue<T>(prerequisite);
        }

        #endregion
    }
}
