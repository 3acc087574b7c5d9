/*
 * Hands out one PreferenceStorage<T> for each pair of preference key and value type, cached in a
 * concurrent dictionary, so every caller asking for the same pair shares one storage and its
 * subscribers. Storages for keys that are not public get a path prefixed with the application
 * identifier.
 */
namespace GarlaTro.Preferences.Contracts.Implementation;

using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Infrastructure.Contracts;

internal sealed class PreferenceStorageRepository : IPreferenceStorageRepository
{
    private readonly IPreferenceService _preferenceService;
    private readonly ISerializer _serializer;
    private readonly string _application;
    private readonly TaskFactory _taskFactory;
    /// <summary>
    /// The values are PreferenceStorage&lt;T&gt; for differing T, which is why they are stored as
    /// object.
    /// </summary>
    private readonly ConcurrentDictionary<StorageKey, object> _storages = new ConcurrentDictionary<StorageKey, object>();

    public PreferenceStorageRepository(IPreferenceService preferenceService, ISerializer serializer, string application, TaskFactory taskFactory)
    {
      Guard.ArgumentIsNotNull(serializer, "serializer");
      Guard.ArgumentIsNotNull(application, "application");
      Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
      Guard.ArgumentIsNotNull(preferenceService, "preferenceService");

      _preferenceService = preferenceService;
      _serializer = serializer;
      _application = application;
      _taskFactory = taskFactory;
    }

    public IPreferenceStorage<T> GetStorage<T>(PreferenceKey preferenceKey)
    {
      Guard.ArgumentIsNotNull(preferenceKey, "preferenceKey");

      // The value type is part of the key, so one preference key asked for as int and as string
      // gets two storages at the same path.
      var key = new StorageKey(preferenceKey, typeof(T).TypeHandle);
      // Under contention GetOrAdd may run CreateStorage more than once, but only one stored
      // instance is returned. The cast holds because T is part of the key.
      return (PreferenceStorage<T>)_storages.GetOrAdd(key, CreateStorage<T>);
    }

    private PreferenceStorage<T> CreateStorage<T>(StorageKey storageKey)
    {
      var preferenceKey = storageKey.PreferenceKey;
      string path = preferenceKey.GetPath();
      // For levels "ui" and "grid", key "width" and application "app", GetPath gives
      // "ui/grid/width". A public key keeps that path, and any other key becomes
      // "app/ui/grid/width".
      string preferencePath = preferenceKey.Public ? path : string.Format(CultureInfo.InvariantCulture, "{0}/{1}", _application, path);
      return new PreferenceStorage<T>(preferencePath, _preferenceService, _serializer, _taskFactory);
    }

    private struct StorageKey : IEquatable<StorageKey>
    {
      private readonly RuntimeTypeHandle _type;
      private readonly PreferenceKey _preferenceKey;

      public StorageKey(PreferenceKey preferenceKey, RuntimeTypeHandle type)
      {
        _type = type;
        _preferenceKey = preferenceKey;
      }

      public PreferenceKey PreferenceKey
      {
        get { return _preferenceKey; }
      }

      public bool Equals(StorageKey other)
      {
        return PreferenceKey.Equals(other.PreferenceKey) && _type.Equals(other._type);
      }

      public override bool Equals(object other)
      {
        return other is StorageKey && Equals((StorageKey)other);
      }

      /// <summary>
      /// The hash uses only the preference key, so entries that differ only by type share a hash
      /// and are told apart by Equals.
      /// </summary>
      public override int GetHashCode()
      {
        return PreferenceKey.GetHashCode();
      }
    }
}
