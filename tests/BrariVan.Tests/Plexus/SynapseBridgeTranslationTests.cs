using System;
using System.Collections.Generic;
using System.IO;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;
using Google.Protobuf;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    // The Synapse bridge's message translation: a Synapse message becomes the Plexus (protobuf) message
    // its message map names, and back, from the metadata folder the bridge reads.
    public sealed class SynapseBridgeTranslationTests : IDisposable
    {
        private const string Repository =
            @"<MetadataRepository xmlns='BrariVan.Synapse.MetadataRepositorySchema'><NamespaceList>
                <Namespace FullName='Demo.Apps'>
                  <Actions>
                    <Action Name='Price' Version='1'>
                      <InputMessage FullName='Demo.Apps.Quote' Version='2' />
                      <OutputMessage FullName='Demo.Apps.Quote' Version='2' />
                    </Action>
                  </Actions>
                  <Messages>
                    <Message Name='Quote' Version='2'><StringField Name='Symbol' /><IntegerField Name='Size' DefaultValue='5' /></Message>
                    <Message Name='Tick' Version='1'><ByteField Name='Side' /><StringField Name='Symbol' /></Message>
                  </Messages>
                </Namespace>
              </NamespaceList></MetadataRepository>";

        private const string ServiceMap =
            @"<ServiceMap xmlns='BrariVan.Synapse.ServiceMapSchema'><ServiceMapEntries>
                <ServiceMapEntry>
                  <ApplicationReference FullName='Demo.Apps.Pricer' Version='1' />
                  <ExportedActions><ActionReference FullName='Demo.Apps.Price' Version='1' /></ExportedActions>
                </ServiceMapEntry>
              </ServiceMapEntries></ServiceMap>";

        private const string MessageMap =
            @"<PlexusMessageMap><Message SynapseName='Demo.Apps.Quote.2' PlexusName='demo.Quote' /><Message SynapseName='Demo.Apps.Tick.1' PlexusName='demo.Tick' /></PlexusMessageMap>";

        private readonly string _directory = Path.Combine(Path.GetTempPath(), "bridge-" + Guid.NewGuid().ToString("N"));
        private readonly SynapseMetadataDictionaryProvider _metadata;
        private readonly SynapseMessageMap _messageMap;
        private readonly MessageTranslator _translator;
        private readonly IMessageReference _quote = MetadataFactory.CreateMessageReferenceFromString("Demo.Apps.Quote.2");

        public SynapseBridgeTranslationTests()
        {
            Directory.CreateDirectory(_directory);
            File.WriteAllText(Path.Combine(_directory, "MetadataRepository.xml"), Repository);
            File.WriteAllText(Path.Combine(_directory, "ServiceMap.xml"), ServiceMap);
            File.WriteAllText(Path.Combine(_directory, "PlexusMessageMap.xml"), MessageMap);
            _metadata = new SynapseMetadataDictionaryProvider(_directory);
            _messageMap = new SynapseMessageMap(_directory);
            _translator = new MessageTranslator(_metadata, _messageMap);
        }

        [Fact]
        public void A_synapse_message_goes_to_plexus_as_protobuf_fields_and_comes_back()
        {
            var synapseBytes = new SynapseMessageWriter(_metadata).Write(_quote,
                new Dictionary<string, object> { { "Symbol", "ABC" }, { "Size", 7 } });

            var plexusBytes = _translator.TranslateSynapseToPlexus(_quote, synapseBytes);

            var input = new CodedInputStream(plexusBytes);
            Assert.Equal(WireFormat.MakeTag(1, WireFormat.WireType.LengthDelimited), input.ReadTag());
            Assert.Equal("ABC", input.ReadString());
            Assert.Equal(WireFormat.MakeTag(2, WireFormat.WireType.Varint), input.ReadTag());
            Assert.Equal(7, input.ReadInt32());

            var back = new SynapseMessageReader(_metadata).Read(_quote, _translator.TranslatePlexusToSynapse("demo.Quote", plexusBytes));
            Assert.Equal("ABC", back["Symbol"]);
            Assert.Equal(7, back["Size"]);
        }

        [Fact]
        public void A_plexus_field_the_metadata_does_not_know_is_skipped()
        {
            var plexusBytes = Protobuf(output =>
            {
                output.WriteTag(1, WireFormat.WireType.LengthDelimited);
                output.WriteString("ABC");
                output.WriteTag(2, WireFormat.WireType.Varint);
                output.WriteInt32(7);
                output.WriteTag(3, WireFormat.WireType.LengthDelimited);
                output.WriteString("newer field");
            });

            var back = new SynapseMessageReader(_metadata).Read(_quote, _translator.TranslatePlexusToSynapse("demo.Quote", plexusBytes));

            Assert.Equal("ABC", back["Symbol"]);
            Assert.Equal(7, back["Size"]);
        }

        [Fact]
        public void A_zero_byte_field_left_out_by_protobuf_keeps_the_following_fields()
        {
            var plexusBytes = Protobuf(output =>
            {
                output.WriteTag(2, WireFormat.WireType.LengthDelimited);
                output.WriteString("ABC");
            });

            var back = new SynapseMessageReader(_metadata).Read(MetadataFactory.CreateMessageReferenceFromString("Demo.Apps.Tick.1"),
                _translator.TranslatePlexusToSynapse("demo.Tick", plexusBytes));

            Assert.Equal((byte)0, back["Side"]);
            Assert.Equal("ABC", back["Symbol"]);
        }

        private static byte[] Protobuf(Action<CodedOutputStream> write)
        {
            var stream = new MemoryStream();
            var output = new CodedOutputStream(stream);
            write(output);
            output.Flush();
            return stream.ToArray();
        }

        [Fact]
        public void Messages_missing_from_the_message_map_are_refused_both_ways()
        {
            Assert.Throws<InvalidOperationException>(() => _translator.TranslatePlexusToSynapse("demo.Unknown", new byte[0]));
            Assert.Throws<InvalidOperationException>(() => _translator.TranslateSynapseToPlexus(
                MetadataFactory.CreateMessageReferenceFromString("Demo.Apps.Other.1"), new byte[0]));
        }

        [Fact]
        public void The_application_map_file_fills_the_bridge_lookups()
        {
            File.WriteAllText(Path.Combine(_directory, "ApplicationMap.xml"),
                @"<ApplicationMap xmlns='BrariVan.Toolbar.ApplicationMap'>
                    <Application Name='Pricer' SynapseName='Demo.Apps.Pricer.1' PlexusName='demo.Pricer' ClientType='Plexus' InstanceId='1' />
                  </ApplicationMap>");

            using (var map = new ApplicationMap(_directory))
            {
                Assert.True(map.TryMapByPlexusAppName("demo.Pricer", out var mapping));
                Assert.Equal("Demo.Apps.Pricer.1", mapping.SynapseName);
                Assert.Equal(ApplicationClientType.Plexus, mapping.ClientType);
                Assert.True(map.TryGetMappingByAppKey("Pricer", out _));
            }
        }

        public void Dispose()
        {
            _messageMap.Dispose();
            _metadata.Dispose();
            try { Directory.Delete(_directory, true); } catch (IOException) { }
        }
    }
}
