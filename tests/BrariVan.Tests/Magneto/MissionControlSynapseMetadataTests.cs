/*
 * Reads the Synapse metadata repository and service map resources that mission control carries,
 * using the Synapse XML serializers. It then checks the actions and enumerations that the
 * Ambassador and Toolbar connections rely on. Each resource string becomes a UTF-8 stream for its
 * deserializer and is then converted to the model the assertions query.
 */
using System.IO;
using System.Linq;
using System.Text;
using BrariVan.Synapse.Model.Xml.Extensions;
using BrariVan.Synapse.Model.Xml.Serialization;
using GarlaTro.Magneto.MissionControl.Properties;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// The Synapse metadata mission control hands to the sandbox for its Ambassador and Toolbar
    /// connections.
    /// </summary>
    public class MissionControlSynapseMetadataTests
    {
        private static MemoryStream Stream(string xml) => new MemoryStream(Encoding.UTF8.GetBytes(xml));

        [Fact]
        public void AmbassadorMetadataHoldsTheProgressNotificationsBothSidesExchange()
        {
            var repository = new MetadataRepositorySerializer().Deserialize(Stream(Resources.AmbassadorMetadataRepository)).ConvertToModel();
            var map = new ServiceMapSerializer().Deserialize(Stream(Resources.AmbassadorServiceMap)).ConvertToModel();

            var ns = repository.Namespaces.Single(n => n.Name == "GarlaTro.Magneto.Ambassador");
            // Single fails if the action is missing or declared twice in the namespace.
            var progress = ns.Actions.Single(a => a.Name.Name == "GetEntryPointProgressNotifications");
            Assert.Equal("EntryPointInstanceProgressNotification", progress.OutputMessage.Name.Name);
            // NotificationKind must have exactly four entries, as many as the Started, OnNext,
            // OnError and OnCompleted kinds the progress messages use.
            Assert.Contains(ns.Enumerations, e => e.Name.Name == "NotificationKind" && e.Entries.Count() == 4);

            var ambassador = map.Entries.Single(e => e.ApplicationReference.Name.Name == "Ambassador");
            // Single: the Ambassador entry is expected to have exactly one group of imported
            // actions.
            Assert.Contains(ambassador.ImportedActions.Single().Actions, a => a.Name.Name == "GetEntryPointProgressNotifications");
            Assert.Contains(ambassador.ExportedActions, a => a.Name.Name == "LoadLayout");
        }

        [Fact]
        public void ToolbarMetadataHoldsTheLayoutActionsMissionControlExports()
        {
            var repository = new MetadataRepositorySerializer().Deserialize(Stream(Resources.ToolbarMetadataRepository)).ConvertToModel();
            var map = new ServiceMapSerializer().Deserialize(Stream(Resources.ToolbarServiceMap)).ConvertToModel();

            Assert.Contains(repository.Namespaces.SelectMany(n => n.Actions), a => a.Name.Name == "GetLayout");
            var missionControl = map.Entries.Single(e => e.ApplicationReference.Name.Name == "MissionControl");
            // An exact count, so adding or dropping an exported action breaks this test.
            Assert.Equal(4, missionControl.ExportedActions.Count());
        }
    }
}
