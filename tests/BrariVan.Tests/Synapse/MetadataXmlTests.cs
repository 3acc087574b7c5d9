/*
 * Exercises the XML serializers for the metadata repository and the service map. Documents are
 * deserialized into DTOs, turned into the model with ConvertToModel, and written back with
 * ConvertToDto and Serialize. The round-trip tests write to a memory stream, rewind it and read it
 * again, relying on model equality to show nothing was lost. One test shows that the serializer
 * rejects a document that breaks its schema.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Extensions;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.Xml.Extensions;
using BrariVan.Synapse.Model.Xml.Serialization;
using Xunit;

namespace BrariVan.Tests.Synapse
{
    public class MetadataXmlTests
    {
        /// <summary>
        /// One namespace whose Ping action uses PingRequest as both input and output and carries
        /// two attributes. The message mixes a plain field, a collection wrapping an unnamed
        /// IntegerField, and an enum field that points at the Color enumeration declared beside it.
        /// </summary>
        private const string Repository =
            @"<MetadataRepository xmlns='BrariVan.Synapse.MetadataRepositorySchema'><NamespaceList>
                <Namespace FullName='BrariVan.Toolbar' Description='toolbar'>
                  <Actions>
                    <Action Name='Ping' Version='1'>
                      <InputMessage FullName='BrariVan.Toolbar.PingRequest' Version='1' />
                      <OutputMessage FullName='BrariVan.Toolbar.PingRequest' Version='1' />
                      <Attributes><StreamingActionAttribute /><ActionTimeoutAttribute TimeoutMs='250' /></Attributes>
                    </Action>
                  </Actions>
                  <Messages>
                    <Message Name='PingRequest' Version='1'>
                      <StringField Name='Text' DefaultValue='hi' />
                      <CollectionField><IntegerField Name='Count' DefaultValue='3' /></CollectionField>
                      <EnumField Name='Color'><EnumerationReference FullName='BrariVan.Toolbar.Color' Version='1' /></EnumField>
                    </Message>
                  </Messages>
                  <Enumerations>
                    <Enumeration Name='Color' Version='1'><EnumerationEntry Name='Red' Value='1' /></Enumeration>
                  </Enumerations>
                </Namespace>
              </NamespaceList></MetadataRepository>";

        /// <summary>
        /// The Host entry is a BackendService exporting Ping; the Toolbar entry has no
        /// ApplicationType attribute and imports Ping from Host.
        /// </summary>
        private const string ServiceMap =
            @"<ServiceMap xmlns='BrariVan.Synapse.ServiceMapSchema'><ServiceMapEntries>
                <ServiceMapEntry ApplicationType='BackendService'>
                  <ApplicationReference FullName='BrariVan.Toolbar.Host' Version='1' />
                  <ExportedActions><ActionReference FullName='BrariVan.Toolbar.Ping' Version='1' /></ExportedActions>
                </ServiceMapEntry>
                <ServiceMapEntry>
                  <ApplicationReference FullName='BrariVan.Toolbar.Toolbar' Version='2' />
                  <ImportedActions><ServiceActionEntry>
                    <ApplicationReference FullName='BrariVan.Toolbar.Host' Version='1' />
                    <Actions><ActionReference FullName='BrariVan.Toolbar.Ping' Version='1' /></Actions>
                  </ServiceActionEntry></ImportedActions>
                </ServiceMapEntry>
              </ServiceMapEntries></ServiceMap>";

        private static MemoryStream Stream(string xml) => new MemoryStream(Encoding.UTF8.GetBytes(xml));

        [Fact]
        public void Metadata_files_load_into_the_model_and_write_back_to_the_same_model()
        {
            var serializer = new MetadataRepositorySerializer();
            var repository = serializer.Deserialize(Stream(Repository)).ConvertToModel();

            var ns = repository.Namespaces.Single();
            var action = ns.Actions.Single();
            // The namespace comes from the referenced message's full name:
            // BrariVan.Toolbar.PingRequest gives BrariVan.Toolbar.
            Assert.Equal("BrariVan.Toolbar", action.InputMessage.Namespace);
            Assert.True(action.IsStreaming());
            // TimeoutMs='250' in the XML comes back as the integer 250 on the attribute, found by
            // its interface.
            Assert.Equal(250, action.Attributes.OfType<IActionTimeoutAttribute>().Single().TimeoutMs);
            var fields = ns.Messages.Single().Fields.ToArray();
            Assert.Equal("hi", ((IStringField)fields[0]).DefaultValue);
            // The XML gives the collection's item no name, yet after conversion the field's name
            // reads collection.ItemField.
            Assert.Equal("collection.ItemField", fields[1].Name);
            Assert.Equal(3, ((IIntegerField)((ICollectionField)fields[1]).Entry).DefaultValue);
            Assert.Equal(1, ns.Enumerations.Single().Entries.Single().Value);

            var written = new MemoryStream();
            serializer.Serialize(repository.ConvertToDto(), written);
            // Rewinding makes the reader start at the first written byte; left at the end,
            // Deserialize would see an empty stream.
            written.Position = 0;
            Assert.Equal(repository, serializer.Deserialize(written).ConvertToModel());
        }

        [Fact]
        public void Service_map_loads_application_types_exports_and_imports()
        {
            var map = new ServiceMapSerializer().Deserialize(Stream(ServiceMap)).ConvertToModel();

            var host = map.Entries.First();
            Assert.Equal(ApplicationType.BackendService, host.ApplicationType);
            Assert.Equal("Ping", host.ExportedActions.Single().Name.Name);
            var toolbar = map.Entries.Last();
            // The entry without an ApplicationType attribute comes back as DesktopApp.
            Assert.Equal(ApplicationType.DesktopApp, toolbar.ApplicationType);
            Assert.Equal(2, toolbar.ApplicationReference.Name.Version);
            // Name.Name is the last segment of the full name, here of BrariVan.Toolbar.Host.
            Assert.Equal("Host", toolbar.ImportedActions.Single().Application.Name.Name);
        }

        [Fact]
        public void Service_map_written_and_read_back_keeps_its_application_types()
        {
            var serializer = new ServiceMapSerializer();
            var map = serializer.Deserialize(Stream(ServiceMap)).ConvertToModel();

            var written = new MemoryStream();
            serializer.Serialize(map.ConvertToDto(), written);
            written.Position = 0;
            var read = serializer.Deserialize(written).ConvertToModel();

            // Both types survive the round trip, including the DesktopApp that the second entry
            // got with no attribute in the source XML.
            Assert.Equal(new[] { ApplicationType.BackendService, ApplicationType.DesktopApp }, read.Entries.Select(e => e.ApplicationType).ToArray());
        }

        [Fact]
        public void A_file_that_breaks_the_schema_is_rejected()
        {
            // Dropping Version from the action is enough for the serializer to reject the
            // document.
            var broken = Repository.Replace("<Action Name='Ping' Version='1'>", "<Action Name='Ping'>");

            // ThrowsAny accepts InvalidOperationException or any type derived from it.
            Assert.ThrowsAny<InvalidOperationException>(() => new MetadataRepositorySerializer().Deserialize(Stream(broken)));
        }
    }
}
