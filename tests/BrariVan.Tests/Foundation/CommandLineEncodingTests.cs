/*
 * Round-trips arguments through the command-line helpers. ToCommandLine writes name/value pairs
 * with a prefix. Encode joins separate arguments. Decode splits a line the way a process's Main
 * receives it. The tests pin down which arguments get quoted, how backslashes before a quote are
 * doubled, and which tokens Decode drops. The first test chains all three with the parser, as a
 * launcher and its subprocess would.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.CommandLine;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    public class CommandLineEncodingTests
    {
        [Fact]
        public void Parameters_written_for_a_subprocess_come_back_through_decode_and_the_parser()
        {
            // The launcher turns its parameters into one command line; the subprocess gets it split
            // the way Main(string[] args) does and reads it with the parser.
            var parameters = new Dictionary<string, string>
            {
                ["SynapseEndpoint"] = "toolbar pipe",
                ["MetadataDirectory"] = @"C:\Program Files\Metadata\",
                ["Title"] = "say \"hi\"",
                ["BrokerId"] = null
            };

            // The extra text "/EnableMultiMachineInterop" is appended as given, after the pairs,
            // so it reaches the subprocess as a bare switch.
            var commandLine = parameters.ToCommandLine("/EnableMultiMachineInterop", "/");
            var args = CommandLineArgsEncoder.Decode(commandLine);
            var parser = new CommandLineArgumentParser(args);

            Assert.Equal("toolbar pipe", parser.GetCommandLineArgumentValue("SynapseEndpoint"));
            Assert.Equal(@"C:\Program Files\Metadata\", parser.GetCommandLineArgumentValue("MetadataDirectory"));
            Assert.Equal("say \"hi\"", parser.GetCommandLineArgumentValue("Title"));
            // A null value is written so that it comes back as an empty string, not as a missing
            // argument or a bare switch.
            Assert.Equal("", parser.GetCommandLineArgumentValue("BrokerId"));
            Assert.True(parser.CommandLineArgumentExists("EnableMultiMachineInterop"));
            // Four parameters plus the appended switch give five arguments: values containing
            // spaces or quotes each stay inside one argument.
            Assert.Equal(5, args.Length);
        }

        [Theory]
        [InlineData("plain")]
        [InlineData("with space")]
        [InlineData(@"C:\dir with space\")]
        [InlineData(@"C:\dir\")]
        [InlineData("a\\\"b")]
        [InlineData("\"quoted\"")]
        [InlineData(@"\\server\share")]
        public void Encode_then_decode_gives_back_each_argument(string arg)
        {
            var encoded = CommandLineArgsEncoder.Encode(new[] { "first", arg, "last" });

            Assert.Equal(new[] { "first", arg, "last" }, CommandLineArgsEncoder.Decode(encoded));
        }

        [Fact]
        public void Encode_quotes_only_arguments_with_spaces_and_doubles_their_trailing_backslashes()
        {
            Assert.Equal(@"a b", CommandLineArgsEncoder.Encode(new[] { "a", "b" }));
            // The trailing backslash is doubled inside the quotes, so it cannot escape the closing
            // quote.
            Assert.Equal(@"""my dir\\""", CommandLineArgsEncoder.Encode(new[] { @"my dir\" }));
            // With no space there are no quotes, so a trailing backslash is left single.
            Assert.Equal(@"dir\", CommandLineArgsEncoder.Encode(new[] { @"dir\" }));
            // In a\"b the backslash before the quote becomes two, and the quote gets a backslash
            // of its own, giving three backslashes then the quote.
            Assert.Equal("a\\\\\\\"b", CommandLineArgsEncoder.Encode(new[] { "a\\\"b" }));
        }

        [Fact]
        public void Decode_drops_whitespace_runs_and_empty_quotes_and_keeps_trailing_backslashes()
        {
            Assert.Equal(new[] { "a", "b" }, CommandLineArgsEncoder.Decode("  a \t  b  "));
            // A token made only of empty quotes is dropped. The quotes at 60 sit after
            // "/BrokerId=", so they only strip and that token stays.
            Assert.Equal(new[] { "a" }, CommandLineArgsEncoder.Decode("a \"\""));
            // Backslashes not followed by a quote are kept literally, however many there are.
            Assert.Equal(new[] { @"c:\dir\\" }, CommandLineArgsEncoder.Decode(@"c:\dir\\"));
            // Quotes may open and close inside one token: x" "y joins into the single argument "x
            // y".
            Assert.Equal(new[] { "x y" }, CommandLineArgsEncoder.Decode("x\" \"y"));
            Assert.Empty(CommandLineArgsEncoder.Decode(""));
        }

        [Fact]
        public void ToCommandLine_escapes_quotes_and_trailing_backslashes_and_appends_extra_parameters_as_given()
        {
            var parameters = new[]
            {
                new KeyValuePair<string, string>("a", "x\"y"),
                new KeyValuePair<string, string>("b", @"c:\dir\"),
                new KeyValuePair<string, string>("c", "")
            };

            // Unlike Encode, ToCommandLine quotes every value, even one with no space or an empty
            // one, escapes inner quotes with a backslash, and doubles a trailing backslash.
            Assert.Equal(@"/a=""x\""y"" /b=""c:\dir\\"" /c="""" extra ""raw""", parameters.ToCommandLine("extra \"raw\"", "/"));
            Assert.Equal("-a=\"x\\\"y\" -b=\"c:\\dir\\\\\" -c=\"\"", parameters.ToCommandLineWithPrefix("-"));
            // With no pairs the result is the extra text alone, with no leading space.
            Assert.Equal("only", new KeyValuePair<string, string>[0].ToCommandLine("only"));
        }
    }
}
