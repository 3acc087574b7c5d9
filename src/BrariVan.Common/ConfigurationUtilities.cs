namespace BrariVan.Common
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using Properties;

    /// <summary>
    /// Provides utility functions for section extraction.
    /// </summary>
    public static class ConfigurationUtilities
    {
        /// <summary>
        /// <para>Gets configurations from the specified <paramref name="fileName"/>.</para>
        /// <para>If <paramref name="fileName"/> is not specified, it will return configuration from the default file.</para>
        /// </summary>
        /// <param name="fileName">The name of the file to load the configuration from.</param>
        /// <returns>The collection of configurations.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1054:UriParametersShouldNotBeStrings",
            MessageId = "0#",
            Justification = "As intended.")]
        public static IEnumerable<Configuration> GetConfigurations(string fileName = null)
        {
            Configuration rootConfiguration;
            // Null means the running executable's own configuration file.
            if (fileName == null)
            {
                rootConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            }
            else
            {
                // A given name is resolved through GetFilePath before it is mapped.
                var map = new ExeConfigurationFileMap { ExeConfigFilename = GetFilePath(fileName) };
                rootConfiguration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            }

            // Yields the root first, then one configuration for each file source listed in
            // Enterprise Library configuration source sections. Only one level is followed:
            // sources named inside those files are not opened. The result is lazy, so every
            // enumeration opens the files again.
            return Enumerable
                .Repeat(rootConfiguration, 1)
                .Union(
                    rootConfiguration.Sections
                                     .OfType<Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ConfigurationSourceSection>()
                                     .SelectMany(
                                        configurationSourceSection => configurationSourceSection.Sources.OfType<Microsoft.Practices.EnterpriseLibrary.Common.Configuration.FileConfigurationSourceElement>(),
                                        (configurationSourceSection, fileConfigurationSourceElement) =>
                                        {
                                            var map = new ExeConfigurationFileMap { ExeConfigFilename = GetFilePath(fileConfigurationSourceElement.FilePath) };
                                            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                                        }));
        }

        /// <summary>
        /// Gets the specified sections from the configuration.
        /// </summary>
        /// <param name="fileName">The name of the file to load the configuration from.</param>
        /// <returns>The list of sections.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1054:UriParametersShouldNotBeStrings",
            MessageId = "0#",
            Justification = "As intended.")]
        public static IEnumerable<TSection> GetSections<TSection>(string fileName = null) where TSection : ConfigurationSection
        {
            // Distinct removes a section instance that appears twice, using default equality.
            return GetConfigurations(fileName).SelectMany(i => i.Sections.OfType<TSection>()).Distinct();
        }

        /// <summary>
        /// Gets the section from the configuration. Throws if such section does not exist.
        /// </summary>
        /// <param name="fileName">The name of the file to load the configuration from.</param>
        /// <returns>The specified section.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1054:UriParametersShouldNotBeStrings",
            MessageId = "0#",
            Justification = "As intended.")]
        public static TSection GetSection<TSection>(string fileName = null) where TSection : ConfigurationSection
        {
            // Materialised once, so both checks and Single work on one opening of the files.
            var sections = GetSections<TSection>(fileName).ToList();

            // No section and more than one section fail with different messages. The messages are
            // passed as lambdas rather than built in advance.
            Guard.IsTrue(sections.Count > 0, () => Properties.Resources.SectionDoesNotExist.FormatWithArguments(typeof(TSection).Name));
            Guard.IsTrue(sections.Count == 1, () => Properties.Resources.MoreThenOneSectionExists.FormatWithArguments(typeof(TSection).Name));

            return sections.Single();
        }

        /// <summary>
        /// Gets the file path for the <paramref name="filePath"/>.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The full file path for the configuration.</returns>
        private static string GetFilePath(string filePath)
        {
            // Lookup order is the path as given, which is relative to the current working
            // directory, then the path relative to the application base directory. If neither
            // exists, the path is returned unchanged. For example, "app.config" with the working
            // directory elsewhere resolves to the copy in the base directory.
            if (File.Exists(filePath))
            {
                return Path.GetFullPath(filePath);
            }

            var rootConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filePath);
            if (File.Exists(rootConfigFilePath))
            {
                return Path.GetFullPath(rootConfigFilePath);
            }

            return filePath;
        }
    }
}
