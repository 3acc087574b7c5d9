/*
 * Builds, on request, a UI factory that first obtains its parameter value from another
 * prerequisite and then calls an underlying parameterized factory with it. GetValue accepts only a
 * ParameterizedUiFactoryPrerequisite<T>, reads T from its runtime type and constructs
 * UiFactory<IController, T> by reflection. That constructor pulls the underlying factory from the
 * prerequisite repository straight away, while the parameter is fetched only when a controller is
 * created.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Prerequisites;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity;

namespace BrariVan.Shell.Core.PrerequisiteProviders
{
    public sealed class UiParameterizedFactoryPrerequisiteProvider
        : ISyncPrerequisiteProvider<IUiFactory>
    {
        private readonly IPrerequisiteRepository _repository;
        private readonly TaskScheduler _backgroundTaskScheduler;

        public UiParameterizedFactoryPrerequisiteProvider(IPrerequisiteRepository repository, TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, "backgroundTaskScheduler");

            _repository = repository;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        public IUiFactory GetValue(IPrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            Type parameterType;

            // Passes only when the prerequisite's runtime type is
            // ParameterizedUiFactoryPrerequisite<T>; for
            // ParameterizedUiFactoryPrerequisite<string>, parameterType becomes string.
            Guard.ArgumentSatisfies(TryGetParameterType(prerequisite, out parameterType), "prerequisite");

            // Activator.CreateInstance with these arguments can only match the public constructor
            // taking the repository, the parameterized prerequisite and the scheduler. The
            // controller type is always IController here.
            return (IUiFactory)Activator.CreateInstance(typeof(UiFactory<,>).MakeGenericType(typeof(IController), parameterType), _repository, prerequisite, _backgroundTaskScheduler);
        }

        private static bool TryGetParameterType(IPrerequisite prerequisite, out Type parameterType)
        {
            // Uses the runtime type, so a non-generic subclass of
            // ParameterizedUiFactoryPrerequisite<T> fails the IsGenericType test, and a generic
            // subclass fails the definition comparison; both are rejected.
            var prerequisiteType = prerequisite.GetType();
            
            if (prerequisiteType.IsGenericType && prerequisiteType.GetGenericTypeDefinition() == typeof(ParameterizedUiFactoryPrerequisite<>))
            {
                parameterType = prerequisiteType.GetGenericArguments()[0];
                
                return true;
            }

            parameterType = null;
            
            return false;
        }

        private sealed class UiFactory<TController, TParameter> : BaseUiFactory<TController>
            where TController : class, IController
        {
            private readonly TaskScheduler _backgroundTaskScheduler;
            private readonly IPrerequisiteRepository _repository;
            private readonly Prerequisite<TParameter> _parameterPrerequisite;
            private readonly IUiFactory<TController, TParameter> _factory;

            /// <summary>
            /// The underlying factory is fetched synchronously at construction. The cast through
            /// object is needed because the compiler cannot relate IUiFactory&lt;IController, T&gt;
            /// to IUiFactory&lt;TController, T&gt;; GetValue only uses IController for TController,
            /// where the cast is an identity.
            /// </summary>
            public UiFactory(
                IPrerequisiteRepository repository,
                ParameterizedUiFactoryPrerequisite<TParameter> prerequisite,
                TaskScheduler taskScheduler) 
                : this(repository, (IUiFactory<TController, TParameter>)(object)repository.GetValue<IUiFactory<IController, TParameter>>(prerequisite.FactoryPrerequisite), prerequisite.ParameterPrerequisite, taskScheduler)
            {
            }

            private UiFactory(
                IPrerequisiteRepository repository,
                IUiFactory<TController, TParameter> factory, 
                Prerequisite<TParameter> parameterPrerequisite, 
                TaskScheduler backgroundTaskScheduler) 
                : base(factory.FactoryKey, backgroundTaskScheduler)
            {
                Guard.ArgumentIsNotNull(repository, "repository");
                Guard.ArgumentIsNotNull(factory, "factory");
                Guard.ArgumentIsNotNull(parameterPrerequisite, "parameterPrerequisite");
                Guard.ArgumentIsNotNull(backgroundTaskScheduler, "backgroundTaskScheduler");

                _repository = repository;
                _backgroundTaskScheduler = backgroundTaskScheduler;
                _parameterPrerequisite = parameterPrerequisite;
                _factory = factory;
            }

            /// <summary>
            /// Each creation fetches the parameter prerequisite anew. Then, on the background
            /// scheduler, it calls the underlying factory with that value and the given context;
            /// Unwrap flattens the nested task into one that completes with the controller.
            /// </summary>
            protected override Task<TController> CreateControllerAsync(IUiFactoryComponentContext context)
            {
                return _repository.GetValueAsync(_parameterPrerequisite)
                    .ContinueSynchronouslyWith(task => _factory.CreateAsync(task.Result, context), _backgroundTaskScheduler)
                    .Unwrap(_backgroundTaskScheduler);
            }
        }
    }
}
