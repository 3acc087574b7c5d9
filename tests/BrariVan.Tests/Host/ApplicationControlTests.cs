/*
 * Tests ApplicationControl. It reports whether an application runs by asking the host client, and
 * it uses the application map from the interop configuration provider to recognise named
 * applications. RunningClient records every key and instance id it is asked about and answers from
 * its Running flag. MapProvider emits either an empty map or one parsed from XML. The test covers
 * the running and unreachable answers, the key text that is sent, and a toolbar reference that is
 * reported as running without the client being asked.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Metadata;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Synapse.Host;
using BrariVan.Toolbar.Synapse.Host.Configuration;
using Xunit;
using IApplicationMap = BrariVan.Toolbar.Synapse.Host.Configuration.IApplicationMap;

namespace BrariVan.Tests.Host
{
    public class ApplicationControlTests
    {
        /// <summary>
        /// With group Demo.Apps, name Host and version 2, this reference is sent as the key
        /// "Demo.Apps.Host.2".
        /// </summary>
        private static readonly IApplicationReference Host = new ApplicationReference("Demo.Apps", new NameReference("Host", 2));

        [Fact]
        public async Task An_application_the_toolbar_reports_as_not_running_is_unreachable_and_the_toolbar_itself_runs()
        {
            var client = new RunningClient();
            var control = new ApplicationControl(new MapProvider(), client);

            client.Running = true;
            // With Running true and instance "7", the state is Running and the client is asked
            // about "Demo.Apps.Host.2/7".
            Assert.Equal(ApplicationState.Running, await control.GetApplicationState(new RunningApplicationReference(Host, "7")));
            client.Running = false;
            // A false answer is reported as Unreachable; the reference has no instance id here.
            Assert.Equal(ApplicationState.Unreachable, await control.GetApplicationState(new RunningApplicationReference(Host)));

            // Unmapped applications are asked for under their Synapse name; a missing instance id is sent empty.
            Assert.Equal(new[] { "Demo.Apps.Host.2/7", "Demo.Apps.Host.2/" }, client.Asked);

            var toolbar = new ApplicationReference("BrariVan", new NameReference("Toolbar", 1));
            var map = new MapProvider("<Applications><Application Name='TBNG' SynapseName='BrariVan.Toolbar.1' /></Applications>");
            // Although client.Running is still false, the toolbar reference mapped to
            // "BrariVan.Toolbar.1" is reported as running; the unchanged count of two shows the
            // client was not asked.
            Assert.Equal(ApplicationState.Running, await new ApplicationControl(map, client).GetApplicationState(new RunningApplicationReference(toolbar)));
            Assert.Equal(2, client.Asked.Count);
        }

        private sealed class RunningClient : IHostSynapseClient
        {
            public bool Running { get; set; }
            public List<string> Asked { get; } = new List<string>();

            public Task<bool> IsApplicationRunning(IsApplicationRunningRequestMessage1 message)
            {
                // The key and instance id are joined with a slash, so an empty instance id leaves
                // a trailing slash.
                Asked.Add(message.ApplicationKey + "/" + message.ApplicationInstanceId);
                return Task.FromResult(Running);
            }

            /// <summary>
            /// Every other client member throws, so any call the test does not expect fails it.
            /// </summary>
            public Task BookMisEvent(string eventType, IDictionary<string, string> parameters) => throw new NotSupportedException();
            public Task<string[]> GetAvailableApplications() => throw new NotSupportedException();
            public Task<ApplicationLaunchResponseMessage2> StartApplication(ApplicationLaunchRequestMessage2 message) => throw new NotSupportedException();
            public Task<ApplicationLaunchResponseMessage2> StartPlexusApplication(ApplicationLaunchRequestMessage2 message) => throw new NotSupportedException();
            public Task<bool> TrySendMultiMachineMessage(string currentBrokerId, string remoteBrokerId, byte[] data) => throw new NotSupportedException();
            public Task<string> LoadFromPreferences(string key) => throw new NotSupportedException();
            public Task SaveToPreferences(string key, string value) => throw new NotSupportedException();
        }

        private sealed class MapProvider : IInteropConfigurationProvider
        {
            private readonly string _xml;

            public MapProvider(string xml = null)
            {
                _xml = xml;
            }

            /// <summary>
            /// Observable.Return emits one map and completes; with no XML the map is empty, so no
            /// application is translated.
            /// </summary>
            public IObservable<IApplicationMap> ApplicationMapSource => Observable.Return<IApplicationMap>(_xml == null ? new ApplicationMap() : new ApplicationMap(_xml));
            public IMetadataSetProvider MetadataSetSource => throw new NotSupportedException();
            public IObservable<IIntentsMap> IntentsMapSource => throw new NotSupportedException();
            public void Dispose() { }
        }
    }
}
