// Stand-in for the Plexus library: Plexus.Interop.Protobuf, the protobuf form of plexus.proto
// (package "plexus"): the UniqueId message { fixed64 lo = 1; fixed64 hi = 2; }, in the shape
// of protoc's generated messages.
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Plexus.Interop.Protobuf
{
    public static class PlexusReflection
    {
        public static FileDescriptor Descriptor { get; } = FileDescriptor.FromGeneratedCode(
            System.Convert.FromBase64String(
                "CgxwbGV4dXMucHJvdG8SBnBsZXh1cyIqCghVbmlxdWVJZBIOCgJsbxgBIAEoBlICbG8SDgoCaGkYAiABKAZSAmhp" +
                "QhqqAhdQbGV4dXMuSW50ZXJvcC5Qcm90b2J1ZmIGcHJvdG8z"),
            new FileDescriptor[0],
            new GeneratedClrTypeInfo(null, new[] {
                new GeneratedClrTypeInfo(typeof(UniqueId), UniqueId.Parser, new[] { "Lo", "Hi" }, null, null, null),
            }));
    }

    public sealed class UniqueId : IMessage<UniqueId>
    {
        public static MessageParser<UniqueId> Parser { get; } = new MessageParser<UniqueId>(() => new UniqueId());

        public static MessageDescriptor Descriptor => PlexusReflection.Descriptor.MessageTypes[0];

        MessageDescriptor IMessage.Descriptor => Descriptor;

        public ulong Lo { get; set; }

        public ulong Hi { get; set; }

        public UniqueId Clone() => new UniqueId { Lo = Lo, Hi = Hi };

        public bool Equals(UniqueId other) => other != null && Lo == other.Lo && Hi == other.Hi;

        public override bool Equals(object other) => Equals(other as UniqueId);

        public override int GetHashCode() => Lo.GetHashCode() ^ Hi.GetHashCode();

        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        public void WriteTo(CodedOutputStream output)
        {
            if (Lo != 0UL)
            {
                output.WriteRawTag(9);
                output.WriteFixed64(Lo);
            }
            if (Hi != 0UL)
            {
                output.WriteRawTag(17);
                output.WriteFixed64(Hi);
            }
        }

        public int CalculateSize() => (Lo != 0UL ? 9 : 0) + (Hi != 0UL ? 9 : 0);

        public void MergeFrom(UniqueId other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Lo != 0UL)
            {
                Lo = other.Lo;
            }
            if (other.Hi != 0UL)
            {
                Hi = other.Hi;
            }
        }

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    case 9:
                        Lo = input.ReadFixed64();
                        break;
                    case 17:
                        Hi = input.ReadFixed64();
                        break;
                    default:
                        // Fields with any other tag are skipped and dropped in this stub, so
                        // WriteTo and Clone never carry them on. Messages generated by protoc keep
                        // such fields as unknown fields, write them out again and copy them when
                        // cloned.
                        input.SkipLastField();
                        break;
                }
            }
        }
    }
}
