using System;
using System.IO;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.IO
{
    /// <summary>
    /// Paths relative to the running program and safe names for path parts.
    /// </summary>
    public interface IPathService
    {
        /// <summary>
        /// The directory the entry assembly was loaded from.
        /// </summary>
        string GetExecutionDirectoryPath();

        /// <summary>
        /// A path beside the execution directory: its parent joined with the given parts.
        /// </summary>
        string GetExecutionDirectorySiblingPath(params string[] directories);

        /// <summary>
        /// The text with every character that may not stand in a file name replaced by '_'.
        /// </summary>
        string EscapePathPart(string pathPart);

        string GetDirectoryName(string path);

        string Combine(params string[] paths);

        string GetRootTempDirectoryPath();

        /// <summary>
        /// A new, not yet created directory path under the root temp directory.
        /// </summary>
        string GetUniqueTempDirectoryPath();
    }

    public class PathService : IPathService
    {
        private const string TempDirectoryName = "BrariVan.Toolbar";
        private static readonly char[] InvalidPathPartChars = Path.GetInvalidFileNameChars();

        private readonly IEntryAssemblyProvider _entryAssemblyProvider;

        public PathService(IEntryAssemblyProvider entryAssemblyProvider)
        {
            _entryAssemblyProvider = entryAssemblyProvider;
        }

        public string GetExecutionDirectoryPath()
        {
            return Path.GetDirectoryName(_entryAssemblyProvider.GetEntryAssembly().Location);
        }

        public string GetExecutionDirectorySiblingPath(params string[] directories)
        {
            var parent = Directory.GetParent(GetExecutionDirectoryPath()).FullName;
            return Path.Combine(new[] { parent }.Concat(directories).ToArray());
        }

        public string EscapePathPart(string pathPart)
        {
            return new string(pathPart.Select(c => InvalidPathPartChars.Contains(c) ? '_' : c).ToArray());
        }

        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public string Combine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        public string GetRootTempDirectoryPath()
        {
            return Path.Combine(Path.GetTempPath(), TempDirectoryName);
        }

        public string GetUniqueTempDirectoryPath()
        {
            return Path.Combine(GetRootTempDirectoryPath(), Guid.NewGuid().ToString("N"));
        }
    }
}
