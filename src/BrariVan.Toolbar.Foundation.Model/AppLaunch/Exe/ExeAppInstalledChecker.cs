namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using global::Common.Logging;
    using BrariVan.Toolbar.Foundation.CommandLine;
    using BrariVan.Toolbar.Foundation.IO;
    using BrariVan.Toolbar.Foundation.Reflection;
    using Applications.Contracts.AppLaunch.Exe;

    /// <summary>
    /// Decides whether an app's executable is present. Any doubt is resolved in favour of
    /// "installed".
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Sealable]
    internal sealed class ExeAppInstalledChecker : IExeAppInstalledChecker
    {
        private static readonly ILog Log = LogManager.GetLogger<ExeAppInstalledChecker>();
        private readonly IFileSystem _fileSystem;

        public ExeAppInstalledChecker(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public bool IsAppInstalled(IExeApp app)
        {
            // With no default location there is nothing to check, so the app counts as installed.
            if (app.DefaultLocation == null)
            {
                return true;
            }

            // Environment variables are expanded before decoding, so "%ProgramFiles%\app.exe" is
            // checked at its real path. The first decoded argument is the executable.
            var args = CommandLineArgsEncoder.Decode(Environment.ExpandEnvironmentVariables(app.DefaultLocation.Url));
            if (args.Length < 1)
            {
                return false;
            }

            var filePath = args[0];
            try
            {
                // File URLs are not checked on disk and are taken as present. The match ignores
                // case.
                if (filePath.ToLower().StartsWith("file://"))
                {
                    return true;
                }

                var fileExists = _fileSystem.FileExists(filePath);
                if (!fileExists)
                {
                    Log.Warn("File not found - '" + filePath + "'");
                }

                return fileExists;
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Failed to check whether file exists: {0}", ex, filePath);
                return true;
            }
        }
    }
}
