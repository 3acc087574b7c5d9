/*
 * Saves corrupted layout text to per-user files, then starts shipping corrupted-layout logs in the
 * background and deletes the stored file once shipping completes. Both publish overloads catch and
 * log every exception, so callers never see a failure. The file path depends on the user name
 * recorded after the first authentication. Before that, GetUserNameForCache throws, which ends in
 * a logged error with nothing saved.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model
{
    [ManualRegistration]
    internal class CorruptedLayoutReporter : ICorruptedLayoutReporter
    {
        private static readonly ILog Log = LogManager.GetLogger<CorruptedLayoutReporter>();

        private readonly IJsonSerializer _jsonSerializer;
        private readonly IFileStorageFactory _fileStorageFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly ILogShippingService _logShippingService;

        public CorruptedLayoutReporter(IJsonSerializer jsonSerializer, 
                                       IFileStorageFactory fileStorageFactory, 
                                       IToolbarContext toolbarContext, 
                                       IToolbarDirectoriesProvider toolbarDirectoriesProvider, 
                                       ILogShippingService logShippingService)
        {
            _jsonSerializer = jsonSerializer;
            _fileStorageFactory = fileStorageFactory;
            _toolbarContext = toolbarContext;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _logShippingService = logShippingService;
        }

        public async Task PublishCorruptedData(string data)
        {
            try
            {
                var fileStorage = GetCorruptedLayoutFileStorage();
                await SaveData(data, fileStorage);

                // Not awaited: the method returns after saving, and a shipping failure falls
                // outside this try block.
                TaskHelper.IgnoreAwait(ShipData(fileStorage), Log, "Sending corrupted layouts failed");
            }
            catch (Exception ex)
            {
                Log.Error("Error while publishing corrupted layout data", ex);
            }
        }

        public async Task PublishCorruptedData(string data, string dataAfterReread)
        {
            try
            {
                var fileStorage = GetCorruptedLayoutFileStorage("first_read");
                // SaveData stores synchronously before returning its task, so both files are
                // written in order. A Store failure is held in the task, so the second save still
                // runs and the error comes out at WhenAll.
                var saveFirstRead = SaveData(data, fileStorage);

                fileStorage = GetCorruptedLayoutFileStorage("second_read");
                var saveSecondRead = SaveData(dataAfterReread, fileStorage);
                await Task.WhenAll(saveFirstRead, saveSecondRead);

                TaskHelper.IgnoreAwait(ShipData(fileStorage), Log, "Sending corrupted layouts failed");
            }
            catch (Exception ex)
            {
                Log.Error("Error while publishing corrupted layout data", ex);
            }
        }

        private async Task SaveData(string data, IFileStorage fileStorage)
        {
            // A synchronous store wrapped in a task, so any exception from Store is returned in
            // the task instead of being thrown at the call.
            fileStorage.Store(data);
            await Task.CompletedTask;
        }

        private async Task ShipData(IFileStorage fileStorage)
        {
            await _logShippingService.SendCorruptedLayoutLogs("Corrupted Layout", LogSource.CorruptedLayout);

            // Reached only if sending finishes without throwing, so the file stays on disk when
            // shipping fails.
            fileStorage.Remove();
        }

        private IFileStorage GetCorruptedLayoutFileStorage(string suffix = null)
        {
            var userNameForCache = GetUserNameForCache();
            var filePath = _toolbarDirectoriesProvider.GetCorruptedLayoutFilePath(userNameForCache, suffix);
            var fileStorage = _fileStorageFactory.Create(filePath);
            return fileStorage;
        }

        private string GetUserNameForCache()
        {
            var userNameForCache = _toolbarContext.UserNameAfterFirstAuthentication;

            // Thrown before any file path is built, and both publish methods catch and log it.
            if (userNameForCache == null)
            {
                throw new InvalidOperationException("Toolbar has never been authenticated");
            }

            return userNameForCache;
        } 
    }
}
