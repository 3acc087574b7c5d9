/*
 * Resolves keyed preference prerequisites either into a typed preference storage or into the
 * current preference value. It reads the value type from the prerequisite's generic type and
 * closes a nested generic factory over it through reflection, which lets the generic repository
 * method be called with a type known only at run time. Both paths go through the storage
 * repository, so the same key and value type yield the same storage. Value results continue on the
 * scheduler taken from the shared task factory.
 */
namespace GarlaTro.Preferences.Contracts.Implementation;

using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.Contracts;

internal sealed class PreferencePrerequisiteProvider : IKeyedPrerequisiteProvider<PreferenceKey, IPreferenceStorage>, IKeyedPrerequisiteProvider<PreferenceKey, object>
{
    private readonly IPreferenceStorageRepository _repository;
    private readonly TaskScheduler _scheduler;

    /// <summary>
    /// Builds its own PreferenceStorageRepository from the service, serializer and application
    /// identifier, and uses the scheduler of the same task factory the storages use.
    /// </summary>
    [RegistrationConstructor]
    public PreferencePrerequisiteProvider(IPreferenceService preferenceService, ISerializer serializer, string application, TaskFactory taskFactory)
      :this(new PreferenceStorageRepository(preferenceService, serializer, application, taskFactory), taskFactory.Scheduler)
    { }

    public PreferencePrerequisiteProvider(IPreferenceStorageRepository repository, TaskScheduler scheduler)
    {
      Guard.ArgumentIsNotNull(repository, "repository");
      Guard.ArgumentIsNotNull(scheduler, "scheduler");

      _repository = repository;
      _scheduler = scheduler;
    }

    /// <summary>
    /// Reached only through the IPreferenceStorage provider interface; returns an already completed
    /// task because getting a storage loads nothing.
    /// </summary>
    Task<IPreferenceStorage> IKeyedPrerequisiteProvider<PreferenceKey, IPreferenceStorage>.GetValueAsync(IKeyedPrerequisite<PreferenceKey> prerequisite)
    {
      Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

      var valueType = GetValueType(prerequisite);
      // For a value type of int this creates PreferenceStorageProvider<int>, which can then call
      // GetStorage<int>.
      var factory = (IFactory<PreferencePrerequisiteProvider, PreferenceKey, IPreferenceStorage>)Activator.CreateInstance(typeof(PreferenceStorageProvider<>).MakeGenericType(valueType));
      return ThreadingExtensions.FromValue<IPreferenceStorage>(factory.Create(this, prerequisite.Key));
    }

    public Task<object> GetValueAsync(IKeyedPrerequisite<PreferenceKey> prerequisite)
    {
      Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

      var valueType = GetValueType(prerequisite);
      // Same reflection step as the storage path, but the resulting task yields a boxed
      // Preference<T>.
      var factory = (IFactory<PreferencePrerequisiteProvider, PreferenceKey, Task<object>>)Activator.CreateInstance(typeof(PreferenceProvider<>).MakeGenericType(valueType));
      return factory.Create(this, prerequisite.Key);
    }

    private static Type GetValueType(IKeyedPrerequisite<PreferenceKey> prerequisite)
    {
      // The prerequisite type must be generic with the value type as its first argument; for a
      // non-generic type the empty argument array makes the index throw.
      return prerequisite.PrerequisiteType.GetGenericArguments()[0];
    }

    /// <summary>
    /// Provides the <see cref="Preference{T}"/>.
    /// </summary>
    /// <typeparam name="T">Value type.</typeparam>
    private sealed class PreferenceProvider<T> : IFactory<PreferencePrerequisiteProvider, PreferenceKey, Task<object>>
    {
        public Task<object> Create(PreferencePrerequisiteProvider repository, PreferenceKey preferenceKey)
        {
          // The continuation boxes Preference<T> into object; task.Result rethrows a load failure,
          // so the returned task faults too.
          return repository._repository.GetStorage<T>(preferenceKey)
            .GetValueAsync()
            .ContinueWith<object>(task => task.Result, repository._scheduler);
        }
    }

    /// <summary>
    /// Provides the <see cref="IPreferenceStorage{T}"/>.
    /// </summary>
    /// <typeparam name="T">Value type.</typeparam>
    private sealed class PreferenceStorageProvider<T> : IFactory<PreferencePrerequisiteProvider, PreferenceKey, IPreferenceStorage>
    {
        public IPreferenceStorage Create(PreferencePrerequisiteProvider repository, PreferenceKey preferenceKey)
        {
          // Returned as the non-generic IPreferenceStorage, so callers must cast back to
          // IPreferenceStorage<T>.
          return repository._repository.GetStorage<T>(preferenceKey);
        }
    }
}
