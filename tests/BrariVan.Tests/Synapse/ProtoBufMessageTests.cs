/*
 * Pins the wire format of the protocol messages by comparing serialized bytes with hand-built
 * expectations, then parsing them back. The tests cover nested messages with length prefixes, a
 * GUID split into two fixed64 halves and an enum field left out at its default. The last test
 * shows how null data and an empty payload are handled.
 */
using System;
using System.Linq;
using System.Text;
using BrariVan.Synapse.Client.Protocol.Internal;
using BrariVan.Synapse.Messaging.ProtocolV1;
using DB.ProtoBuf.Common;
using Xunit;
using Guid = System.Guid;

namespace BrariVan.Tests.Synapse
{
    public class ProtoBufMessageTests
    {
        /// <summary>
        /// One serializer serves every test in the class; xUnit builds a new instance of the class
        /// for each test.
        /// </summary>
        private readonly IProtocolSerializer _serializer = new ProtocolSerializer();

        [Fact]
        public void Credential_message_the_client_registers_with_travels_as_protobuf_and_parses_back()
        {
            var credential = new CredentialMessage
            {
                Application = new ApplicationReferenceMessage("BrariVan.Toolbar", "Toolbar", 3),
                ApplicationInstanceId = "ab"
            };

            var bytes = _serializer.Serialize(credential);

            // Field 1 (Application) length-delimited, holding Namespace (1), Name (2) and Version (3,
            // varint); IsMultiMachine stays false and is left off; ApplicationInstanceId is field 3.
            var expected = new byte[] { 0x0A, 29, 0x0A, 16 }
                .Concat(Encoding.UTF8.GetBytes("BrariVan.Toolbar"))
                .Concat(new byte[] { 0x12, 7 }).Concat(Encoding.UTF8.GetBytes("Toolbar"))
                .Concat(new byte[] { 0x18, 3 })
                .Concat(new byte[] { 0x1A, 2 }).Concat(Encoding.UTF8.GetBytes("ab"))
                .ToArray();
            Assert.Equal(expected, bytes);

            var parsed = _serializer.Deserialize<CredentialMessage>(bytes);
            // Equality of the whole message shows that every field came back, not just the ones
            // checked here.
            Assert.Equal(credential, parsed);
            // Nothing is written for the false bool, so it parses back at its default.
            Assert.False(parsed.IsMultiMachine);
        }

        [Fact]
        public void Broker_id_is_written_as_two_fixed64_halves_and_converts_back_to_the_same_guid()
        {
            var brokerId = new Guid("0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0");
            // Convert turns the System.Guid into the message's Id type; the reverse Convert at the
            // end must give the same Guid.
            var broker = new BrokerReference { Id = brokerId.Convert(), MachineName = "HOST1" };

            var bytes = _serializer.Serialize(broker);

            // Id is field 1, a nested message of 18 bytes: lo as field 1 and hi as field 2, both
            // fixed64 (wire type 1), in System.Guid's byte order.
            Assert.Equal(new byte[] { 0x0A, 18, 0x09 }, bytes.Take(3));
            // Bytes 3 to 10 are the first eight bytes of ToByteArray, byte 11 is the tag of field
            // 2 with wire type 1, and bytes 12 to 19 are the last eight. So the length 18 is two
            // 1-byte tags plus two 8-byte halves.
            Assert.Equal(brokerId.ToByteArray().Take(8), bytes.Skip(3).Take(8));
            Assert.Equal(0x11, bytes[11]);
            Assert.Equal(brokerId.ToByteArray().Skip(8), bytes.Skip(12).Take(8));
            // After the 20 bytes that carry Id comes MachineName as field 2, with length 5 for
            // HOST1.
            Assert.Equal(new byte[] { 0x12, 5 }, bytes.Skip(20).Take(2));

            var parsed = _serializer.Deserialize<BrokerReference>(bytes);
            Assert.Equal(brokerId, parsed.Id.Convert());
            Assert.Equal("HOST1", parsed.MachineName);
        }

        [Fact]
        public void Discovery_location_left_at_its_default_is_not_sent_and_reads_back_as_local()
        {
            var request = new DiscoverByActionRequestMessage
            {
                Action = new ActionReferenceMessage("BrariVan.Toolbar", "Open", 1)
            };

            var local = _serializer.Serialize(request);
            request.Location = DiscoveryLocation.Remote;
            var remote = _serializer.Serialize(request);

            // Skipping 2 plus local[1] steps over the Action field's tag, length byte and body,
            // leaving only what follows it. The default Location leaves no 0x10 tag there, while
            // Remote adds tag 0x10 with value 2.
            Assert.DoesNotContain((byte)0x10, local.Skip(2 + local[1]));
            Assert.Equal(new byte[] { 0x10, 2 }, remote.Skip(2 + remote[1]));
            Assert.Equal(DiscoveryLocation.Local, _serializer.Deserialize<DiscoverByActionRequestMessage>(local).Location);
            Assert.Equal(DiscoveryLocation.Remote, _serializer.Deserialize<DiscoverByActionRequestMessage>(remote).Location);
        }

        [Fact]
        public void Null_data_goes_out_as_an_empty_payload_and_an_empty_payload_reads_as_a_fresh_message()
        {
            // Serialize(null) yields an empty array, and Deserialize(null) yields a new message
            // whose Id is null and whose MachineName is an empty string.
            Assert.Empty(_serializer.Serialize(null));

            var parsed = _serializer.Deserialize<BrokerReference>(null);

            Assert.Null(parsed.Id);
            Assert.Equal("", parsed.MachineName);
        }
    }
}
