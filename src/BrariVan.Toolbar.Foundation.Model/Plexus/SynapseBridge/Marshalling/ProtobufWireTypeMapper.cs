/*
 * Maps each field kind to the Protocol Buffers wire type used to encode it. Map sends the field
 * through the visitor, so the matching Visit overload stores its wire type in _result, and Map
 * then returns that value. Fixed-width doubles map to Fixed64; booleans, integers, longs, bytes
 * and enums map to Varint; every other kind maps to LengthDelimited.
 */
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.Visitors;
using static Google.Protobuf.WireFormat;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling
{
    internal sealed class ProtobufWireTypeMapper : IFieldVisitor
    {
        /// <summary>
        /// Holds the answer from the latest Visit call; Map reads it right after Accept, so one
        /// instance must not map two fields at the same time.
        /// </summary>
        private WireType _result;

        public WireType Map(IField field)
        {
            field.Accept(this);
            return _result;
        }

        public void Visit(IBooleanField field)
        {
            _result = WireType.Varint;
        }

        public void Visit(IDoubleField field)
        {
            // A double always takes eight bytes, so it uses the fixed 64-bit wire type rather than
            // a variable-length one.
            _result = WireType.Fixed64;
        }

        public void Visit(IIntegerField field)
        {
            _result = WireType.Varint;
        }

        public void Visit(ILongField field)
        {
            _result = WireType.Varint;
        }

        public void Visit(IByteField field)
        {
            _result = WireType.Varint;
        }

        public void Visit(IStringField field)
        {
            // Strings, and likewise messages, collections, dates and blobs below, are written with
            // a length prefix.
            _result = WireType.LengthDelimited;
        }

        public void Visit(IEnumField field)
        {
            _result = WireType.Varint;
        }

        public void Visit(IMessageField field)
        {
            _result = WireType.LengthDelimited;
        }

        public void Visit(ICollectionField field)
        {
            _result = WireType.LengthDelimited;
        }

        public void Visit(IDateTimeField field)
        {
            _result = WireType.LengthDelimited;
        }

        public void Visit(IBlobField field)
        {
            _result = WireType.LengthDelimited;
        }
    }
}
