/*
 * Tests the infrastructure module when it starts next to a module that supplies a fixed command
 * line. Each test gets its prerequisite repository from ApplicationStartTests.Start and queries
 * it. Settings keys read command-line values through permissions (true or false) or through value
 * prerequisites (a converted value, or an ISettings wrapper that can carry a default). A
 * DataContract type is round-tripped through each well-known serializer prerequisite. The
 * infrastructure provider is found by type name in ISerializer's assembly, and the command line is
 * registered as a singleton, so no test builds either by hand.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts;
using GarlaTro.Application.Contracts.Settings;
using GarlaTro.Application.Settings;
using GarlaTro.Contracts;
using GarlaTro.Infrastructure.Contracts;
using Xunit;

namespace BrariVan.Tests.GarlaTro
{
    public class InfrastructureTests
    {
        // The infrastructure module, loaded by type name as an application's module list names it.
        private static IMetadataProvider InfrastructureModule()
        {
            // Passing true as throwOnError makes a missing or renamed type fail here with a load
            // exception rather than pass null on to CreateInstance; the true given to
            // CreateInstance also allows a non-public parameterless constructor.
            Type type = typeof(ISerializer).Assembly.GetType("GarlaTro.Infrastructure.MetadataProviders.InfrastructureMetadataProvider", true);
            return (IMetadataProvider)Activator.CreateInstance(type, true);
        }

        // The command line as the application got it.
        private sealed class GivenCommandLine : ICommandLineSettings
        {
            /// <summary>
            /// The caller's dictionary is kept as given, so GetParameterValues returns the very
            /// instance the test built.
            /// </summary>
            private readonly Dictionary<string, string> _values;

            public GivenCommandLine(Dictionary<string, string> values)
            {
                _values = values;
            }

            public bool TryGetParameterValue(string key, out string value) => _values.TryGetValue(key, out value);

            public IDictionary<string, string> GetParameterValues() => _values;

            /// <summary>
            /// These tests never supply standard input, so it always reads as empty.
            /// </summary>
            public string GetStdInInput() => string.Empty;
        }

        private sealed class CommandLineModule : BaseRegistrationMetadataProvider
        {
            private readonly ICommandLineSettings _settings;

            public CommandLineModule(ICommandLineSettings settings)
            {
                _settings = settings;
            }

            protected override void Initialize()
            {
                // Every resolve of ICommandLineSettings returns this one instance, the command
                // line the test passed to Start.
                RegisterSingleton(() => _settings);
            }
        }

        /// <summary>
        /// XmlSerializer handles only public types, and the data-contract serializer reads only the
        /// DataMember properties, so this shape works with all four serializers below.
        /// </summary>
        [DataContract]
        public class Layout
        {
            [DataMember] public string Name { get; set; }
            [DataMember] public int Columns { get; set; }
        }

        private static IPrerequisiteRepository Start(Dictionary<string, string> commandLine)
        {
            // The modules are passed in this order: the infrastructure module first, then the
            // command line it reads from; the second argument to Start is null here.
            return ApplicationStartTests.Start(new ApplicationStartTests.RecordingStrategy(), null,
                InfrastructureModule(), new CommandLineModule(new GivenCommandLine(commandLine)));
        }

        [Fact]
        public void Settings_keys_are_read_from_the_command_line_under_their_permission_and_prerequisite()
        {
            // "quiet" is present but false, which lets the test tell a false value apart from a
            // missing key.
            var repository = Start(new Dictionary<string, string> { { "fullLog", "true" }, { "columns", "3" }, { "user", "ann" }, { "quiet", "false" } });
            var fullLog = new BooleanSettingsKey("fullLog");
            var columns = new IntegerSettingsKey("columns");

            // Worked cases: "true" is permitted, "false" is not, and a key that is absent is also
            // not permitted, without any exception.
            Assert.True(repository.GetIsPermitted(new SettingsPermission(fullLog)));
            Assert.False(repository.GetIsPermitted(new SettingsPermission(new BooleanSettingsKey("quiet"))));
            Assert.False(repository.GetIsPermitted(new SettingsPermission(new BooleanSettingsKey("absent"))));
            // The text "3" is converted to the int 3; SettingsValuePrerequisite gives the bare
            // value, while SettingsPrerequisite gives a wrapper whose Value holds it.
            Assert.Equal(3, repository.GetValue(new SettingsValuePrerequisite<int>(columns)));
            Assert.Equal("ann", repository.GetValue(new SettingsPrerequisite<string>(new StringSettingsKey("user"))).Value);
            // A presence check goes by name only and does no conversion, so it holds for any key
            // given on the command line.
            Assert.True(repository.GetIsPermitted(new SettingPresentPermission("user")));
            Assert.False(repository.GetIsPermitted(new SettingPresentPermission("absent")));

            // The second constructor argument is the default: with no "absent" on the command
            // line, the wrapper carries "none" and IsDefaultValue is set.
            ISettings<string> absent = repository.GetValue(new SettingsPrerequisite<string>(new StringSettingsKey("absent", "none")));
            Assert.True(absent.IsDefaultValue);
            Assert.Equal("none", absent.Value);
        }

        [Fact]
        public void A_value_the_converter_refuses_is_an_error_not_a_default()
        {
            var repository = Start(new Dictionary<string, string> { { "columns", "many" }, { "verbose", "maybe" } });

            // "many" cannot be converted to an int, so reading it throws; the default of 2 applies
            // only to a missing key, not to a value that fails to convert.
            Assert.ThrowsAny<Exception>(() => repository.GetValue(new SettingsValuePrerequisite<int>(new IntegerSettingsKey("columns", 2))));
            // A boolean permission behaves differently: the unconvertible "maybe" yields false
            // rather than an exception.
            Assert.False(repository.GetIsPermitted(new SettingsPermission(new BooleanSettingsKey("verbose"))));
            // A string key with no default and no command-line value throws instead of returning
            // an empty wrapper.
            Assert.ThrowsAny<Exception>(() => repository.GetValue(new SettingsPrerequisite<string>(new StringSettingsKey("absent"))));
        }

        [Fact]
        public void Each_serializer_gives_back_what_it_was_given()
        {
            var repository = Start(new Dictionary<string, string>());
            var layout = new Layout { Name = "trading", Columns = 3 };

            foreach (var prerequisite in new[]
                     {
                         WellKnownInfrastructurePrerequisites.DefaultSerializer, WellKnownInfrastructurePrerequisites.JsonSerializer,
                         WellKnownInfrastructurePrerequisites.XmlSerializer, WellKnownInfrastructurePrerequisites.DataContractXmlSerializer
                     })
            {
                // Each prerequisite is resolved from the same repository; only the
                // DefaultSerializer/JsonSerializer pair is checked for identity.
                ISerializer serializer = repository.GetValue(prerequisite);
                string text = serializer.SerializeToString(layout);
                Layout back = serializer.DeserializeFromString<Layout>(text);

                Assert.Equal("trading", back.Name);
                Assert.Equal(3, back.Columns);
                // Every serializer maps empty text to null instead of throwing.
                Assert.Null(serializer.DeserializeFromString<Layout>(string.Empty));
            }

            // The default serializer resolves to the very JSON serializer instance, not to an
            // equal copy.
            Assert.Same(repository.GetValue(WellKnownInfrastructurePrerequisites.DefaultSerializer), repository.GetValue(WellKnownInfrastructurePrerequisites.JsonSerializer));
        }
    }
}
