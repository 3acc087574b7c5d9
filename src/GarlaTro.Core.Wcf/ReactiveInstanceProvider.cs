/*
 * Supplies WCF service objects for one contract type by resolving them from the prerequisite
 * repository, and disposes them on release. The static constructor finds the private generic
 * GenericInstantiator once. Each provider closes that method over its own contract type, and every
 * GetInstance call invokes the closed method by reflection.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Reflection;

using BrariVan.Common;

using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Wcf
{
    internal sealed class ReactiveInstanceProvider : IInstanceProvider
    {
        private static readonly MethodInfo GenericInstanceFactory;

        private readonly IPrerequisiteRepository _repository;
        private readonly MethodInfo _instantiator;

        static ReactiveInstanceProvider()
        {
            // The name must match the private instance method below; otherwise this stays null and
            // MakeGenericMethod fails in every constructor.
            GenericInstanceFactory = typeof(ReactiveInstanceProvider).GetMethod("GenericInstantiator", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        public ReactiveInstanceProvider(IPrerequisiteRepository repository, Type contractType)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(contractType, "contractType");

            _repository = repository;
            _instantiator = GenericInstanceFactory.MakeGenericMethod(contractType);
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            return CreateInstance();
        }

        public object GetInstance(InstanceContext instanceContext, Message message)
        {
            return CreateInstance();
        }

        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
            // Only IDisposable instances get cleanup here; any other object is simply dropped.
            if (instance is IDisposable disposable)
                disposable.Dispose();
        }

        private object CreateInstance()
        {
            return _instantiator.Invoke(this, null);
        }

        private T GenericInstantiator<T>()
        {
            return _repository.GetValue(new Prerequisite<T>());
        }
    }
}
