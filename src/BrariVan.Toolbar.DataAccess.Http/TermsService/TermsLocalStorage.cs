/*
 * Caches terms-and-conditions JSON in per-user files so the terms client can fall back to them
 * when the server fails. Each call resolves a file path from the current session's user login,
 * either one file for the whole terms list or one per term version id, and wraps it in a fresh
 * file storage object. Store methods log and swallow any failure, including a missing session,
 * while load and remove calls let exceptions reach the caller.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.TermsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.DataAccess.Http.TermsService
{
    class TermsLocalStorage : ITermsLocalStorage
    {
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IFileStorageFactory _fileStorageFactory;
        private readonly IToolbarContext _toolbarContext;

        private static readonly ILog Log = LogManager.GetLogger<TermsLocalStorage>();

        public TermsLocalStorage(IToolbarDirectoriesProvider toolbarDirectoriesProvider, IFileStorageFactory fileStorageFactory, IToolbarContext toolbarContext)
        {
            _toolbarContext = toolbarContext;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _fileStorageFactory = fileStorageFactory;
        }

        /// <summary>
        /// A failed write only logs a warning, so the caller's successful server download is not
        /// turned into a failure by a cache problem.
        /// </summary>
        public void StoreAllTerms(string allTermsString)
        {
            try
            {
                var originalTermsStorage = GetAllTermsStorage();
                originalTermsStorage.Store(allTermsString);
            }
            catch (Exception exception)
            {
                Log.Warn("An error occurred while trying to save terms to local storage", exception);
            }
        }

        /// <summary>
        /// A missing session throws InvalidOperationException here, unlike the store methods.
        /// </summary>
        public string LoadAllTerms()
        {
            var storage = GetAllTermsStorage();
            return storage.Load();
        }

        /// <summary>
        /// Writes one term's raw JSON to its own file, keyed by termVersionId, so term 7 and term 8
        /// never overwrite each other.
        /// </summary>
        public void StoreTerm(int termVersionId, string termString)
        {
            try
            {
                var originalTermsStorage = GetAppTermsStorage(termVersionId);
                originalTermsStorage.Store(termString);
            }
            catch (Exception exception)
            {
                Log.WarnFormat("An error occurred while trying to save terms to local storage for '{0}'", exception, termVersionId);
            }
        }

        /// <summary>
        /// Not guarded by try/catch; callers must handle storage or session errors.
        /// </summary>
        public void RemoveTerm(int termVersionId)
        {
            var originalTermsStorage = GetAppTermsStorage(termVersionId);
            originalTermsStorage.Remove();
        }

        public string LoadTerm(int termVersionId)
        {
            var storage = GetAppTermsStorage(termVersionId);
            return storage.Load();
        }

        private IFileStorage GetAllTermsStorage()
        {
            var path = _toolbarDirectoriesProvider.GetTermsCacheFilePath(GetUserName());
            return _fileStorageFactory.Create(path);
        }

        private IFileStorage GetAppTermsStorage(int termVersionId)
        {
            var path = _toolbarDirectoriesProvider.GetAppTermsCacheFilePath(GetUserName(), termVersionId);
            return _fileStorageFactory.Create(path);
        }

        /// <summary>
        /// Every path is built from this login, so one user's cache is never read for another user;
        /// with no session there is no path at all.
        /// </summary>
        private string GetUserName()
        {
            var session = _toolbarContext.Session;
            if (session == null)
                throw new InvalidOperationException("Toolbar is not authenticated");
            return session.UserLogin;
        }
    }
}
