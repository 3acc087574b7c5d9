/*
 * Holds the file storage, serializer and toolbar context once and builds a new
 * PreferencesCacheRepository on each `Create` call. Each caller supplies its own path functions,
 * so separate callers can keep their preferences in separate files while sharing the same
 * services. The factory keeps no reference to the repositories it returns.
 */
using System;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    [ManualRegistration]
    internal class PreferencesCacheRepositoryFactory : IPreferencesCacheRepositoryFactory
    {
        private readonly IFileStorageFactory _fileStorageFactory;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IToolbarContext _toolbarContext;

        public PreferencesCacheRepositoryFactory(IFileStorageFactory fileStorageFactory,
            IJsonSerializer jsonSerializer, IToolbarContext toolbarContext)
        {
            _fileStorageFactory = fileStorageFactory;
            _jsonSerializer = jsonSerializer;
            _toolbarContext = toolbarContext;
        }

        public IPreferencesCacheRepository Create(Func<string, string, string> getCacheFilePath,
            Func<string, string, string> getPreferenceArchiveFilePath, Func<string, string> getUpdatesFilePath)
        {
            return new PreferencesCacheRepository(_fileStorageFactory, _jsonSerializer, _toolbarContext,
                getCacheFilePath, getPreferenceArchiveFilePath, getUpdatesFilePath);
        }
    }
}
