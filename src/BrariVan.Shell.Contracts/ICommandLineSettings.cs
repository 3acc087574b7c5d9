using System.Collections.Generic;

namespace BrariVan.Shell.Contracts
{
    /// <summary>
    /// Provides access to command line settings.
    /// </summary>
    public interface ICommandLineSettings
    {
        /// <summary>
        /// Trys get value of command line parameter by key.
        /// </summary>
        /// <param name="key">Parameter key.</param>
        /// <param name="value">Receive value of sepcified parameter.</param>
        /// <returns><b>true</b> in case if parameter is present in command line, otherwise <b>false</b>.</returns>
        bool TryGetParameterValue(string key, out string value);

        /// <summary>
        /// Gets all command line setting
        /// </summary>
        /// <returns>Dictionary of setting in command line</returns>
        IDictionary<string, string> GetParameterValues();

        /// <summary>
        /// Gets stdin input.
        /// </summary>
        /// <returns>Command line standard input string.</returns>
        string GetStdInInput();
    }
}
