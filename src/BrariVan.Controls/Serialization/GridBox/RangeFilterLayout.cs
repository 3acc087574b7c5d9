/*
 * Holds the saved minimum and maximum bounds of a range filter with value type TValue. It is
 * written under a struct name supplied by the caller, so int and UtcTime ranges produce
 * differently named structs. Bounds are written as strings, with an empty string for a missing
 * bound, and read back as nullable values.
 */
using BrariVan.Controls.Serialization.Protocols;

namespace BrariVan.Controls.Serialization.GridBox {
    internal class RangeFilterLayout<TValue> : ISerializableLayout where TValue : struct {
        public RangeFilterLayout(string structName) {
            _rangeFilterKey = structName;
            Reset();
        }

        public int LayoutVersion {
            get;
            internal set;
        }

        public TValue? MinValue {
            get;
            internal set;
        }

        public TValue? MaxValue {
            get;
            internal set;
        }

        /// <summary>
        /// Reset sets only the version and keeps the bounds. Read overwrites both bounds, and
        /// GetLayout in the mediator sets them as well.
        /// </summary>
        public void Reset() {
            LayoutVersion = 1;
        }

        public void Write(IProtocolWriter writer) {
            using (writer.WriteBeginStruct(_rangeFilterKey)) {
                writer.WriteValueType(LayoutVersionKey, LayoutVersion);
                // A null bound is written as an empty string.
                writer.WriteStringField(MinValueKey, MinValue.HasValue ? TypeConversion.ConvertToString(MinValue.Value) : string.Empty);
                writer.WriteStringField(MaxValueKey, MaxValue.HasValue ? TypeConversion.ConvertToString(MaxValue.Value) : string.Empty);
            }
        }

        public void Read(IProtocolReader reader) {
            Reset();

            using (reader.ReadBeginStructOrThrow(_rangeFilterKey)) {
                LayoutVersion = reader.ReadValueOrThrow<int>(LayoutVersionKey);
                MinValue = reader.ReadNullableValueOrThrow<TValue>(MinValueKey);
                MaxValue = reader.ReadNullableValueOrThrow<TValue>(MaxValueKey);
            }
        }

        private const string LayoutVersionKey = "LayoutVersion";
        private const string MinValueKey = "MinValue";
        private const string MaxValueKey = "MaxValue";
        private readonly string _rangeFilterKey;
    }
}
