/*
 * Builds an IApplicationConfiguration by opening a .NET exe configuration file and passing it to
 * ConfigurationReader. Create() looks for the entry assembly's path plus ".config" and, failing
 * that, uses ConfigurationManager's default exe configuration. Create(path) has no fallback and
 * throws InvalidOperationException when the file is missing or cannot be opened. Mapped files are
 * opened through TryOpenMappedExeConfiguration, which redirects the machine-level configuration to
 * a temporary file. The private Create overload then reads sections relative to the opened file's
 * directory.
 */
using System.Collections.Generic;
using System.Reflection;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.Contracts.Configuration;
using ConfigurationFile = System.IO.File;
using System;
using System.Configuration;
using System.IO;

namespace GarlaTro.Core.Configuration
{
    public sealed class ApplicationConfigurationFactory : IFactory<IApplicationConfiguration>
    {
        private const string FileUriLocal = "file:///";
        private const string ExeConfigurationExtension = ".config";
        private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");

        #region IFactory<IApplicationConfiguration> Members

        /// <summary>
        /// This overload never fails because a local config is missing: OpenExeConfiguration falls
        /// back to the default exe configuration.
        /// </summary>
        public IApplicationConfiguration Create()
        {
            return Create(OpenExeConfiguration());
        }

        #endregion

        /// <summary>
        /// A missing file and a file that fails to open both end in InvalidOperationException, each
        /// with its own message.
        /// </summary>
        public IApplicationConfiguration Create(string configurationFilePath)
        {
            var exists = ConfigurationFile.Exists(configurationFilePath);

            if (!exists)
            {
                throw new InvalidOperationException(string.Format("Failed to read application configuration from path {0}. Configuration not found", configurationFilePath));
            }

            System.Configuration.Configuration mappedExeConfiguration;
            var exeFileOpened = TryOpenMappedExeConfiguration(configurationFilePath, out mappedExeConfiguration);

            if (exeFileOpened)
            {
                return Create(mappedExeConfiguration);
            }
            throw new InvalidOperationException(string.Format("Failed to read application configuration from path {0}", configurationFilePath));
        }

        #region Private Methods

        private static IApplicationConfiguration Create(System.Configuration.Configuration exeConfiguration)
        {
            Logger.DebugFormat("Extracting WADK application configuration from {0}", exeConfiguration.FilePath);

            // The directory of the opened file becomes the base against which ConfigurationReader
            // resolves each module's file name.
            var configurationReader = new ConfigurationReader(exeConfiguration, Path.GetDirectoryName(exeConfiguration.FilePath));
            var configuration = configurationReader.Read();

            Logger.DebugFormat("WADK application configuration reading is completed", exeConfiguration.FilePath);

            return configuration;
        }

        private static System.Configuration.Configuration OpenExeConfiguration()
        {
            var executingAssembly = Assembly.GetEntryAssembly();
            if (executingAssembly != null && !string.IsNullOrWhiteSpace(executingAssembly.CodeBase))
            {
                var assemblyPath = executingAssembly.CodeBase;
                if (assemblyPath.StartsWith(FileUriLocal, StringComparison.OrdinalIgnoreCase))
                {
                    assemblyPath = assemblyPath.Substring(FileUriLocal.Length).Replace('/', '\\');

                    var localExeConfiguration = new FileInfo(assemblyPath + ExeConfigurationExtension);

                    // If the file exists but cannot be opened, control drops to the default
                    // configuration below, and only TryOpenMappedExeConfiguration's own warning is
                    // logged.
                    if (localExeConfiguration.Exists)
                    {
                        System.Configuration.Configuration configuration;
                        var exeFileOpened = TryOpenMappedExeConfiguration(localExeConfiguration.FullName, out configuration);

                        if (exeFileOpened)
                        {
                            return configuration;
                        }

                    }
                    else
                    {
                        Logger.WarnFormat("Mapped exe configuration was not found at path {0} ", localExeConfiguration.FullName);
                    }
                }
            }

            // Reached when there is no entry assembly, when CodeBase is blank or not a file URI,
            // or when the local .config is missing or fails to open.
            Logger.Debug("Opening default exe configuration");
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        }

        private static bool TryOpenMappedExeConfiguration(string configurationFilePath, out System.Configuration.Configuration configuration)
        {
            Logger.DebugFormat("Opening mapped exe configuration from {0}", configurationFilePath);
            var exeConfigurationMapping = new ExeConfigurationFileMap { ExeConfigFilename = configurationFilePath };
            try
            {
                // Copies the embedded EmptyConfig resource into a new temporary file and maps that
                // file as the machine configuration, so the machine's own machine.config is not
                // read. If the resource is absent, the temporary file stays empty but is still
                // mapped.
                var localEmptyFile = Path.GetTempFileName();
                using (var localEmptyFileStream = File.Open(localEmptyFile, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var emptyConfigStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("GarlaTro.Core.EmptyConfig.config"))
                {
                    if (emptyConfigStream != null)
                    {
                        emptyConfigStream.CopyTo(localEmptyFileStream);
                    }
                }

                exeConfigurationMapping.MachineConfigFilename = localEmptyFile;
            }
            catch (Exception e)
            {
                Logger.Warn("Error while creating empty config file", e);

                // Rebuilding the map drops MachineConfigFilename, so the default machine
                // configuration is used after a failure here.
                exeConfigurationMapping = new ExeConfigurationFileMap {ExeConfigFilename = configurationFilePath};
            }

            // Opening errors are logged and reported through the false return instead of being
            // thrown.
            try
            {
                configuration = ConfigurationManager.OpenMappedExeConfiguration(exeConfigurationMapping, ConfigurationUserLevel.None);
                return true;
            }
            catch (Exception e)
            {
                Logger.WarnFormat("Error occurred while opening mapped exe configuration. Exe config: '{0}', machine config: '{1}'", e, 
                    exeConfigurationMapping.ExeConfigFilename, exeConfigurationMapping.MachineConfigFilename);
                configuration = null;
                return false;
            }
        }
        #endregion
    }
}
