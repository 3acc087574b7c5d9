/*
 * Decorates a prerequisite provider. It answers fault state, permission and value queries for a
 * given prerequisite. Each query has a synchronous and a Task-based form, and permission and value
 * can also be observed.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Providers
{
    public interface IPrerequisiteProviderDecorator
    {
        bool GetIsFaulted(BasePrerequisite prerequisite);
        Task<bool> GetIsFaultedAsync(BasePrerequisite prerequisite);

        Task<bool> GetIsPermittedAsync(BasePrerequisite prerequisite);
        bool GetIsPermitted(BasePrerequisite prerequisite);
        IObservable<bool> ObservePermission(BasePrerequisite prerequisite);

        Task<T> GetValueAsync<T>(BasePrerequisite prerequisite);
        T GetValue<T>(BasePrerequisite prerequisite);
        IObservable<T> ObserveValue<T>(BasePrerequisite prerequisite);
    }
}
