/*
 * Checks how the argument parser reads a command line as the host passes it. A "/Name=value"
 * argument splits at its first "=", so later "=" signs stay in the value. "/Name=" gives an empty
 * string. A bare switch is found by a name in any case but has no value. Asking for a missing
 * mandatory argument throws ArgumentException.
 */
using System;
using BrariVan.Toolbar.Foundation.CommandLine;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    public class CommandLineArgumentParserTests
    {
        // The arguments the toolbar hands to the Synapse host when it launches it.
        private static readonly string[] HostArgs =
        {
            "/SynapseEndpoint=toolbar_pipe", "/BrokerId=", "/EnableMultiMachineInterop", "/LogDirectory=C:\\logs=old"
        };

        [Fact]
        public void Reads_values_flags_and_mandatory_arguments_as_the_host_passes_them()
        {
            var parser = new CommandLineArgumentParser(HostArgs);

            Assert.Equal("toolbar_pipe", parser.GetMandatoryCommandLineArgumentValue("SynapseEndpoint"));
            Assert.Equal("", parser.GetCommandLineArgumentValue("BrokerId"));
            Assert.Equal("C:\\logs=old", parser.GetCommandLineArgumentValue("LogDirectory"));
            Assert.True(parser.CommandLineArgumentExists("enablemultimachineinterop"));
            // A switch with no "=" exists but reads as null, which is what tells it apart from
            // "/BrokerId=", whose value is an empty string.
            Assert.Null(parser.GetCommandLineArgumentValue("EnableMultiMachineInterop"));
            Assert.False(parser.CommandLineArgumentExists("MetadataDirectory"));
            Assert.Throws<ArgumentException>(() => parser.GetMandatoryCommandLineArgumentValue("MetadataDirectory"));
        }
    }
}
