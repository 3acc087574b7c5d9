/*
 * Reads named values from the process's command-line arguments, parsed once when the provider is
 * constructed. Each property asks the parser again on every access. EnableMultiMachineInterop is
 * true only for a value that bool.TryParse accepts as true. For example, "true" or "True" give
 * true, while "yes", "1" or a missing argument give false.
 */
using System;
using Common.Logging;
using BrariVan;
using BrariVan.Toolbar.Foundation.CommandLine;

namespace BrariVan.Toolbar.Synapse.Host
{
    internal class SynapseCommandLineArgumentProvider : ISynapseCommandLineArgumentProvider
    {
        private readonly CommandLineArgumentParser _parser;

        public SynapseCommandLineArgumentProvider()
        {
            // GetCommandLineArgs includes the program path as its first element, and the whole
            // array is handed to the parser.
            _parser = new CommandLineArgumentParser(Environment.GetCommandLineArgs());
        }

        public string SynapseEndpoint => GetCommandLineArgumentValue("SynapseEndpoint");
        public string BrokerId => GetCommandLineArgumentValue("BrokerId");

        public bool EnableMultiMachineInterop
        {
            get
            {
                var strValue = GetCommandLineArgumentValue("EnableMultiMachineInterop");
                // Missing or blank values return false before parsing is attempted.
                if (String.IsNullOrWhiteSpace(strValue))
                {
                    return false;
                }

                // Unparseable text gives false rather than throwing.
                return bool.TryParse(strValue, out var boolValue) && boolValue;
            }
        }

        public string ToolbarVersion => GetCommandLineArgumentValue("ToolbarVersion");

        public string MetadataDirectory => GetCommandLineArgumentValue("MetadataDirectory");

        private bool CommandLineArgumentExists(string key)
        {
            return _parser.CommandLineArgumentExists(key);
        }

        private string GetCommandLineArgumentValue(string key)
        {
            return _parser.GetCommandLineArgumentValue(key);
        }
    }
}
