// Stand-in for the Plexus library: Plexus.UniqueId, the 128-bit id of app instances and connections.
using System;
using System.Globalization;

namespace Plexus
{
    public struct UniqueId : IEquatable<UniqueId>
    {
        public static readonly UniqueId Empty = default(UniqueId);

        private UniqueId(ulong hi, ulong lo)
        {
            Hi = hi;
            Lo = lo;
        }

        public ulong Hi { get; }

        public ulong Lo { get; }

        public static UniqueId FromHiLo(ulong hi, ulong lo) => new UniqueId(hi, lo);

        public static UniqueId Generate()
        {
            var bytes = Guid.NewGuid().ToByteArray();
            return new UniqueId(BitConverter.ToUInt64(bytes, 0), BitConverter.ToUInt64(bytes, 8));
        }

        /// <summary>Parses the 32 hex digits that ToString writes.</summary>
        public static UniqueId FromString(string value)
        {
            if (value == null || value.Length != 32)
            {
                throw new FormatException($"'{value}' is not a unique id of 32 hex digits");
            }
            return new UniqueId(
                ulong.Parse(value.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                ulong.Parse(value.Substring(16, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        public bool Equals(UniqueId other) => Hi == other.Hi && Lo == other.Lo;

        public override bool Equals(object obj) => obj is UniqueId other && Equals(other);

        public override int GetHashCode() => unchecked((Hi.GetHashCode() * 397) ^ Lo.GetHashCode());

        public static bool operator ==(UniqueId left, UniqueId right) => left.Equals(right);

        public static bool operator !=(UniqueId left, UniqueId right) => !left.Equals(right);

        public string String => ToString();

        public override string ToString() => Hi.ToString("X16", CultureInfo.InvariantCulture) + Lo.ToString("X16", CultureInfo.InvariantCulture);
    }
}
