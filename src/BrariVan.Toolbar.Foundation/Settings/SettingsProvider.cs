/*
 * Loads, caches and saves settings objects, one per type, as files serialized with YAXLib,
 * optionally kept per signed-in user. Public getters and updaters take the shared _lock and call
 * GetSettingsInternal. It answers from the shared or per-user cache and otherwise reads the file
 * through TryLoadSettings; when nothing usable loads, a new T() is cached but not written.
 * Updaters read the current value, change or replace it, and pass it to SaveSettings, which
 * refreshes the cache before writing. Per-user entries are keyed by the user name the toolbar
 * context gives at each call, so entries stored under one name are not found under another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using YAXLib;

namespace BrariVan.Toolbar.Foundation.Settings
{
    /// <summary>
    /// Associates a filename with a settings class
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class FileNameAttribute : Attribute
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filenameWithExtension">Filename with extension to be used as settings file</param>
        public FileNameAttribute(string filenameWithExtension)
        {
            FilenameWithExtension = filenameWithExtension;
        }

        /// <summary>
        /// The filename with extension of the settings file
        /// </summary>
        public string FilenameWithExtension { get; private set; }
    }

    // Do not register in any container implicitly.
    [ManualRegistration]
    public class SettingsProvider : ISettingsProvider
    {
        /// <summary>
        /// These factories are invoked on each load, save or filename lookup, so each operation
        /// gets a fresh file system and directory provider.
        /// </summary>
        private readonly Func<IFileSystem> _fileSystemFactory;
        private readonly Func<ISettingDirectoryProvider> _toolbarDirectoriesProviderFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IPathService _pathService;
        /// <summary>
        /// Guards both caches and every read-modify-write sequence; Monitor locks are reentrant, so
        /// GetSettingsInternal can call the public TryLoadSettings, which takes this lock again on
        /// the same thread.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Holds one instance per settings type; for reference types callers receive the cached
        /// object itself, so changes they make to it are seen by later readers even before any
        /// save.
        /// </summary>
        private readonly Dictionary<Type, object> _cache = new Dictionary<Type, object>();
        /// <summary>
        /// Keyed by (user name, settings type); the user name may be null, and such a key is
        /// distinct from every named user.
        /// </summary>
        private readonly Dictionary<Tuple<string, Type>, object> _perUserCache = new Dictionary<Tuple<string, Type>, object>();
         
        private static readonly ILog Log = LogManager.GetLogger<SettingsProvider>(); 

        public SettingsProvider(
            Func<IFileSystem> fileSystemFactory,
            Func<ISettingDirectoryProvider> toolbarDirectoriesProviderFactory,
            IToolbarContext toolbarContext,
            IPathService pathService)
        {
            _fileSystemFactory = fileSystemFactory;
            _toolbarDirectoriesProviderFactory = toolbarDirectoriesProviderFactory;
            _toolbarContext = toolbarContext;
            _pathService = pathService;
        }

        /// <summary>
        /// Must run with _lock held, since neither dictionary is thread-safe. A cache hit returns
        /// at once; otherwise TryLoadSettings caches on success, and on failure a new T() is cached
        /// here, so a missing or unreadable file is not read again until a save or ClearCaches.
        /// </summary>
        private T GetSettingsInternal<T>(bool isPerUserSettings = false) where T : new()
        {
            var settingsType = typeof(T);

            try
            {
                object cachedSettings;

                //Get settings from cache
                if (!isPerUserSettings)
                {
                    if (_cache.TryGetValue(settingsType, out cachedSettings))
                    {
                        Log.DebugFormat("Settings for type '{0}' returned from cache", settingsType.Name);
                        return (T)cachedSettings;
                    }
                }
                else
                {
                    if (_perUserCache.TryGetValue(new Tuple<string, Type>(_toolbarContext.UserNameAfterFirstAuthentication, settingsType), out cachedSettings))
                    {
                        Log.DebugFormat("User settings for type '{0}' returned from cache", settingsType.Name);
                        return (T)cachedSettings;
                    }
                }

                //Load the settings and cache this settings
                T settings;
                if (!TryLoadSettings(out settings, isPerUserSettings))
                {
                    // For a struct T this is the zero value; for a class it runs the parameterless
                    // constructor, so the defaults are whatever that constructor sets.
                    settings = new T();

                    //Cache new settings but do not save.
                    if (!isPerUserSettings)
                    {
                        _cache[typeof(T)] = settings;
                    }
                    else
                    {
                        _perUserCache[new Tuple<string, Type>(_toolbarContext.UserNameAfterFirstAuthentication, typeof(T))] = settings;
                    }
                }

                // A null result from deserialization counts as a failed load, so a cached default
                // object is used instead.
                return settings;
            }
            catch (Exception)
            {
                // Read and parse failures never get here because TryLoadSettings turns them into
                // false; what arrives, such as an exception from the T constructor or the context,
                // is logged without details and rethrown unchanged.
                Log.ErrorFormat("Failed to get settings of '{0}'", settingsType.Name);
                throw;
            }
        }

        #region FileSystem and (De)Serialization specific

        /// <summary>
        /// Returns the name of the settings file for the specified class type.
        /// Caller specifies, if the settings filename should be user specific.
        /// </summary>
        private string GetSettingsFilename<T>(bool isPerUserSettings, bool readAccess)
        {
            var type = typeof(T);
            // At most one attribute can be present since AllowMultiple is false, and inherit is
            // false, so an attribute on a base class is not used; without it a class named
            // ProxySettings maps to ProxySettings.settings.
            var fileNameAttr = type.GetCustomAttributes(typeof(FileNameAttribute), false).Cast<FileNameAttribute>().SingleOrDefault();
            var fileName = fileNameAttr == null
                ? type.Name + ".settings"
                : fileNameAttr.FilenameWithExtension;

            var toolbarDirectoriesProvider = _toolbarDirectoriesProviderFactory();
            string settingsDirectory;
            if (!isPerUserSettings)
            {
                settingsDirectory = Path.Combine(toolbarDirectoriesProvider.UserSettingsDirectory, fileName);
            }
            else
            {
                // Per-user files sit in a subfolder named by the escaped user name, as settings
                // directory, then user, then file name; a null user name is replaced by an empty
                // string before escaping.
                settingsDirectory =  Path.Combine(toolbarDirectoriesProvider.UserSettingsDirectory,
                                         _pathService.EscapePathPart(_toolbarContext.UserNameAfterFirstAuthentication ?? ""),
                                         fileName);
                // Only on reads: when the per-user file is missing, the shared file of the same
                // name is read instead, so a user's first load starts from shared values; writes
                // keep the per-user path.
                if (!File.Exists(settingsDirectory) & readAccess)
                {
                    //There is no perUser file. Try initially a roaming file
                    Log.Warn("Per user settings file: " + settingsDirectory + " doesn't exists using roaming settings file");
                    settingsDirectory = Path.Combine(toolbarDirectoriesProvider.UserSettingsDirectory, fileName);
                }
            }

            return settingsDirectory; 
        }

        /// <summary>
        /// Attempts to load the settings from file. Will return false in case of failure
        /// </summary>
        public bool TryLoadSettings<T>(out T settings, bool isPerUserSettings = false)
        {
            // It takes _lock itself, so callers outside this class can use it without holding the
            // lock.
            lock (_lock)
            {
                return TryLoadSettingsInternal(out settings, isPerUserSettings);
            }
        }

        private bool TryLoadSettingsInternal<T>(out T settings, bool isPerUserSettings)
        {
            // Every false return leaves settings at default(T), so callers must check the result
            // before using the value.
            settings = default(T);
            var type = typeof(T);
            string filename = null;
            string serializedData;

            var fileSystem = _fileSystemFactory();

            try
            {
                filename = GetSettingsFilename<T>(isPerUserSettings, true);
                // A missing file is the expected first-run case and is logged at debug level,
                // unlike the read and parse failures below.
                if (!fileSystem.FileExists(filename))
                {
                    Log.DebugFormat("Settings file ({0}) for type '{1}' did not exist, returning default settings", filename, type.Name);
                    return false;
                }

                serializedData = fileSystem.ReadAllText(filename);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Failed to read settings from '{0}'", ex, filename);
                return false;
            }

            try
            {
                // ThrowErrorsOnly makes YAXLib throw on errors but not on warnings; any exception
                // thrown here turns into a false result.
                var serializer = new YAXSerializer(type, YAXExceptionHandlingPolicies.ThrowErrorsOnly);
                settings = (T)serializer.Deserialize(serializedData);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to deserialize settings for '" + type.Name + "'", ex);
                return false;
            }

            if (settings == null)
            {
                Log.ErrorFormat("Deserialized settings for '{0}' were empty", type.Name);
                return false;
            }

            // A successful load is cached here, so GetSettingsInternal does not cache it a second
            // time.
            if (!isPerUserSettings)
            {
                _cache[typeof(T)] = settings;
            }
            else
            {
                _perUserCache[new Tuple<string, Type>(_toolbarContext.UserNameAfterFirstAuthentication, typeof(T))] = settings;
            }

            return true;
        }

        /// <summary>
        /// Called with _lock held. The cache is updated before serializing and writing, so readers
        /// see the new value even when the write then throws and the exception is rethrown to the
        /// caller.
        /// </summary>
        private void SaveSettings<T>(T settingsToSave, bool isPerUserSettings = false)
        {
            string filename = null;
            try
            {
                var type = typeof(T);
                if (!isPerUserSettings)
                {
                    _cache[type] = settingsToSave;
                }
                else
                {
                    _perUserCache[new Tuple<string, Type>(_toolbarContext.UserNameAfterFirstAuthentication, type)] = settingsToSave;
                }

                var serializer = new YAXSerializer(type, YAXExceptionHandlingPolicies.ThrowErrorsOnly);
                var serializedData = serializer.Serialize(settingsToSave);
                // readAccess is false, so a per-user save always targets the user's own subfolder
                // and never the shared fallback file.
                filename = GetSettingsFilename<T>(isPerUserSettings,false);

                Log.DebugFormat("Saving Settings file ({0}) for type '{1}'", filename, type.Name);

                _fileSystemFactory().WriteAllText(filename, serializedData);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to write settings to '" + filename + "'", ex);
                throw;
            }
        }

        #endregion

        public T GetSettings<T>() where T  : new()
        {
            lock (_lock)
            {
                return GetSettingsInternal<T>();
            }
        }

        public Task<T> GetSettingsAsync<T>() where T : new()
        {
            // The whole get, including any file read on a cache miss, runs on the thread pool with
            // the lock held throughout.
            return TaskHelper.ScheduleOnThreadPool(
                () =>
                    {
                        lock (_lock)
                        {
                            return GetSettingsInternal<T>();
                        }
                    });
        }

        /// <summary>
        /// Uses the per-user cache and file for the current user name, falling back to the shared
        /// file while the user has none.
        /// </summary>
        public Task<T> GetUserAccountSettingsAsync<T>() where T : new()
        {
            return TaskHelper.ScheduleOnThreadPool(
                () =>
                {
                    lock (_lock)
                    {
                        return GetSettingsInternal<T>(true);
                    }
                });
        }

        public Task SaveSettingsAsync<T>(T settingsToSave)
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
                {
                    lock (_lock)
                    {
                        SaveSettings(settingsToSave);
                    }
                });
        }

        /// <summary>
        /// Read, transform and save happen under one hold of _lock, so concurrent updates through
        /// this provider apply one after another; the instance the function returns replaces the
        /// cached one.
        /// </summary>
        public Task UpdateSettings<T>(Func<T, T> settings) where T : new()
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
                {
                    lock (_lock)
                    {
                        var currentSettings = GetSettingsInternal<T>();
                        var newSettings = settings(currentSettings);
                        SaveSettings(newSettings);
                    }
                });
        }

        /// <summary>
        /// The action mutates the cached instance in place before the save, so the change is
        /// visible to readers even if saving then throws.
        /// </summary>
        public Task UpdateSettings<T>(Action<T> updateAction) where T : class, new()
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
                {
                    lock (_lock)
                    {
                        var currentSettings = GetSettingsInternal<T>();
                        updateAction(currentSettings);
                        SaveSettings(currentSettings);
                    }
                });
        }

        /// <summary>
        /// For struct settings GetSettingsInternal returns a copy, so the action gets it by ref and
        /// SaveSettings stores the changed copy back into the cache.
        /// </summary>
        public Task UpdateSettings<T>(ActionRef<T> updateAction) where T : struct
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
                {
                    lock (_lock)
                    {
                        var currentSettings = GetSettingsInternal<T>();
                        updateAction(ref currentSettings);
                        SaveSettings(currentSettings);
                    }
                });
        }

        /// <summary>
        /// Per-user variant: the first read may come from the shared file, but the save always goes
        /// to the current user's own file.
        /// </summary>
        public Task UpdateUserAccountSettings<T>(Func<T, T> settings) where T : new()
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
            {
                lock (_lock)
                {
                    var currentSettings = GetSettingsInternal<T>(true);
                    var newSettings = settings(currentSettings);
                    SaveSettings(newSettings, true);
                }
            });
        }

        public Task UpdateUserAccountSettings<T>(Action<T> updateAction) where T : class, new()
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
            {
                lock (_lock)
                {
                    var currentSettings = GetSettingsInternal<T>(true);
                    updateAction(currentSettings);
                    SaveSettings(currentSettings, true);
                }
            });
        }

        /// <summary>
        /// The next get reloads from disk; instances handed out earlier stay with their callers but
        /// are no longer the cached ones.
        /// </summary>
        public void ClearCaches()
        {
            lock (_lock)
            {
                _cache.Clear();
                _perUserCache.Clear();
            }
        }
    }
}
