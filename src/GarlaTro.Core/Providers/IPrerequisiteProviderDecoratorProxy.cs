/*
 * A provider decorator that is also a proxy: it is given the task of the real decorator and can be
 * marked complete.
 */
using System.Threading.Tasks;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Providers
{
    public interface IPrerequisiteProviderDecoratorProxy : IPrerequisiteProviderDecorator
    {
        bool IsCompleted { get; }

        void Complete();
        /// <summary>
        /// This non-generic overload returns a plain Task, unlike the generic GetValueAsync
        /// inherited from IPrerequisiteProviderDecorator.
        /// </summary>
        Task GetValueAsync(BasePrerequisite prerequisite);

        void RegisterProviderTask(Task<IPrerequisiteProviderDecorator> prerequisiteProviderTask);
    }
}
