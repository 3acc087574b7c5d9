/*
 * Keeps the toolbar component manifest on disk under three paths from the directories provider: an
 * embedded one, a current one and an updated one waiting to take over. SaveUpdatedManifest writes
 * a newly received manifest to the updated path. The next LoadUpdatedOrCurrentManifest promotes it
 * by moving it onto the current path, and copies the embedded manifest instead when no current
 * file exists. Every load and save catches and logs its own exceptions, so on failure loads return
 * null and saves do nothing, rather than throwing.
 */
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Serialization;
using Common.Logging;
using System;

namespace BrariVan.Toolbar.DataAccess.Http.AutoUpdateService
{
    internal sealed class LocalToolbarComponentManifestCache : ILocalToolbarComponentManifestCache
    {
        private static readonly ILog Log = LogManager.GetLogger<LocalToolbarComponentManifestCache>();
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IFileSystem _fileSystem;

        public LocalToolbarComponentManifestCache(IJsonSerializer jsonSerializer, IToolbarDirectoriesProvider toolbarDirectoriesProvider, IFileSystem fileSystem)
        {
            _jsonSerializer = jsonSerializer;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _fileSystem = fileSystem;
        }

        public IToolbarComponentManifestDto LoadCurrentManifest()
        {
            return LoadManifest(_toolbarDirectoriesProvider.CurrentComponentManifestFilePath, "Current Toolbar component");
        }

        public IToolbarComponentManifestDto LoadEmbeddedManifest()
        {
            return LoadManifest(_toolbarDirectoriesProvider.EmbeddedComponentManifestFilePath, "Embedded Toolbar component");
        }

        /// <summary>
        /// Shared by the current and embedded loaders despite the parameter name. A missing file
        /// only logs a warning and returns null, and so does any read or JSON error.
        /// </summary>
        private IToolbarComponentManifestDto LoadManifest(string currentManifestPath, string manifestDescription)
        {
            IToolbarComponentManifestDto toolbarComponentManifestDto = null;

            Log.Info("Loading " + manifestDescription + " manifest from " + currentManifestPath);
            try
            {
                if (_fileSystem.FileExists(currentManifestPath))
                {
                    var currentManifestText = _fileSystem.ReadAllText(currentManifestPath);
                    toolbarComponentManifestDto = _jsonSerializer.Deserialize<ToolbarComponentManifestDto>(currentManifestText);
                }
                else
                {
                    Log.Warn(manifestDescription + " does not set");
                }
            }
            catch (Exception exc)
            {
                Log.Error("Exception while loading updated or " + manifestDescription + " manifest from " + currentManifestPath, exc);
            }
            return toolbarComponentManifestDto;
        }

        /// <summary>
        /// Changes files on disk as a side effect, so calling it twice is not the same as calling
        /// it once: the first call consumes the updated manifest.
        /// </summary>
        public IToolbarComponentManifestDto LoadUpdatedOrCurrentManifest()
        {
            IToolbarComponentManifestDto toolbarComponentManifestDto = null;

            Log.Info("Loading updated or current Toolbar component manifest");
            try
            {
                var updatedManifestPath = _toolbarDirectoriesProvider.UpdatedComponentManifestFilePath;
                var currentManifestPath = _toolbarDirectoriesProvider.CurrentComponentManifestFilePath;
                var embeddedManifestPath = _toolbarDirectoriesProvider.EmbeddedComponentManifestFilePath;
                // The move runs before the embedded check, so a pending update always beats the
                // embedded manifest. After the move the updated path no longer holds a file, so a
                // later SaveUpdatedManifest is needed to stage another one.
                if (_fileSystem.FileExists(updatedManifestPath))
                {
                    Log.InfoFormat("Setting updated manifest as current");
                    _fileSystem.MoveFile(updatedManifestPath, currentManifestPath, true);
                }

                // Copy the embedded file, if any.
                if (!_fileSystem.FileExists(currentManifestPath) && _fileSystem.FileExists(embeddedManifestPath))
                {
                    Log.InfoFormat("Setting embedded manifest as current");
                    _fileSystem.CopyFile(embeddedManifestPath, currentManifestPath, true);
                }

                // This line is also reached when none of the updated, current or embedded files
                // existed; any exception from here on is logged below and null is returned.
                var currentManifestText = _fileSystem.ReadAllText(currentManifestPath);
                toolbarComponentManifestDto = _jsonSerializer.Deserialize<ToolbarComponentManifestDto>(currentManifestText);
            }
            catch (Exception exc)
            {
                Log.ErrorFormat( "Exception while loading updated or current Toolbar component manifest", exc);
            }
            return toolbarComponentManifestDto;
        }

        /// <summary>
        /// Writes indented JSON straight to the current path, skipping the updated stage; errors
        /// are logged and swallowed, so callers get no signal that the write failed.
        /// </summary>
        public void SaveCurrentManifest(IToolbarComponentManifestDto manifest)
        {
            var filePath = _toolbarDirectoriesProvider.CurrentComponentManifestFilePath;
            try
            {
                Log.InfoFormat("Saving current cached Toolbar component manifest to {0}", filePath);
                var contents = _jsonSerializer.Serialize(manifest, Newtonsoft.Json.Formatting.Indented);
                _fileSystem.WriteAllText(filePath, contents);
            }
            catch (Exception exc)
            {
                Log.ErrorFormat("Exception while saving current Toolbar component manifest to {0}", exc, filePath);
            }
        }

        /// <summary>
        /// Only stages the manifest; it becomes current at the next LoadUpdatedOrCurrentManifest
        /// call. As with the current save, failures are only logged.
        /// </summary>
        public void SaveUpdatedManifest(IToolbarComponentManifestDto manifest)
        {
            var filePath = _toolbarDirectoriesProvider.UpdatedComponentManifestFilePath;
            try
            {
                Log.InfoFormat("Saving new Toolbar component manifest to {0}", filePath);
                var contents = _jsonSerializer.Serialize(manifest, Newtonsoft.Json.Formatting.Indented);
                _fileSystem.WriteAllText(filePath, contents);
            }
            catch (Exception exc)
            {
                Log.ErrorFormat("Exception while saving new Toolbar component manifest to {0}", exc, filePath);
            }
        }
    }
}
