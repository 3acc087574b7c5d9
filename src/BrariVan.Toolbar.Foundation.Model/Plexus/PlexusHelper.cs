/*
 * Builds identifier strings and converts between interop wire values and local types.
 * GenerateUniqueId turns a fresh GUID into a 32-character hex string. AsIntPtr and AsInt32 read a
 * 4- or 8-byte ByteString as a native integer. The remaining extension methods copy fields between
 * the Plexus UniqueId and the UniqueId message (Hi and Lo) and between Context and
 * PlexusContextDto (Id, Own and Kind).
 */
using System;
using BrariVan.Toolbar.Foundation.Workspaces;
using Generated.Interop;
using Google.Protobuf;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    public static class PlexusHelper
    {
        /// <summary>
        /// Produces uppercase hex with no separators, holding the GUID's canonical bytes in reverse
        /// order. For example, 00112233-4455-6677-8899-AABBCCDDEEFF becomes
        /// FFEEDDCCBBAA99887766554433221100.
        /// </summary>
        public static string GenerateUniqueId()
        {
#pragma warning disable 618
            var uid = Guid.NewGuid();
            // The first 4, next 2 and next 2 bytes of this array hold the GUID's first three
            // fields, stored least significant byte first.
            var uidBytes = uid.ToByteArray();
            // Swapping these fields puts the bytes into the same order as the GUID's text form,
            // before the whole array is reversed.
            if (BitConverter.IsLittleEndian)
            {
                //Swap the first three parts into big-endian
                var tmp = uidBytes[0]; uidBytes[0] = uidBytes[3]; uidBytes[3] = tmp;
                uidBytes[3] = tmp;
                tmp = uidBytes[1]; uidBytes[1] = uidBytes[2]; uidBytes[2] = tmp;
                tmp = uidBytes[4]; uidBytes[4] = uidBytes[5]; uidBytes[5] = tmp;
                tmp = uidBytes[6]; uidBytes[6] = uidBytes[7]; uidBytes[7] = tmp;
            }

            //Reverse the resulting array
            for (var i = 0; i < uidBytes.Length / 2; i++)
            {
                // Each pass swaps a byte with its mirror, so 8 passes over the 16 bytes reverse
                // the array in place.
                var otherIndex = uidBytes.Length - i - 1;
                var tmp = uidBytes[i];
                uidBytes[i] = uidBytes[otherIndex];
                uidBytes[otherIndex] = tmp;
            }

            // BitConverter.ToString gives pairs such as "FF-EE", and removing the dashes leaves 32
            // characters.
            return BitConverter.ToString(uidBytes).Replace("-", "");
#pragma warning restore 618
        }

        /// <summary>
        /// Decodes with the machine's byte order. Sources of any length other than 4 or 8 bytes
        /// throw.
        /// </summary>
        public static IntPtr AsIntPtr(this ByteString source)
        {
            byte[] rawBytes = source.ToByteArray();
            if (rawBytes.Length == 4) { return new IntPtr(BitConverter.ToInt32(rawBytes, 0)); }
            // On a 32-bit process, IntPtr's long constructor throws when the value does not fit.
            if (rawBytes.Length == 8) { return new IntPtr(BitConverter.ToInt64(rawBytes, 0)); }
            throw new ArgumentOutOfRangeException(nameof(source), "Unexpected length of the source array");
        }

        public static int AsInt32(this ByteString source)
        {
            byte[] rawBytes = source.ToByteArray();
            if (rawBytes.Length == 4) { return BitConverter.ToInt32(rawBytes, 0); }
            // The cast keeps only the low 32 bits, so 0x100000005 yields 5.
            if (rawBytes.Length == 8) { return (int)BitConverter.ToInt64(rawBytes, 0); }
            throw new ArgumentOutOfRangeException(nameof(source), "Unexpected length of the source array");
        }

        /// <summary>
        /// Copies Hi and Lo unchanged, giving the same result as AsGlobalProto.
        /// </summary>
        public static UniqueId AsLauncherProto(this global::Plexus.UniqueId uniqueId)
        {
            return new UniqueId()
            {
                Hi = uniqueId.Hi,
                Lo = uniqueId.Lo,
            };
        }

        public static UniqueId AsGlobalProto(this global::Plexus.UniqueId uniqueId)
        {
            return new UniqueId()
            {
                Hi = uniqueId.Hi,
                Lo = uniqueId.Lo,
            };
        }

        /// <summary>
        /// FromHiLo rebuilds the Plexus id from the two halves, reversing AsLauncherProto and
        /// AsGlobalProto. AsPlexusUniqueId_OldName does the same.
        /// </summary>
        public static global::Plexus.UniqueId AsPlexusUniqueId(this UniqueId uniqueId)
        {
            return global::Plexus.UniqueId.FromHiLo(uniqueId.Hi, uniqueId.Lo);
        }

        public static global::Plexus.UniqueId AsPlexusUniqueId_OldName(this UniqueId uniqueId)
        {
            return global::Plexus.UniqueId.FromHiLo(uniqueId.Hi, uniqueId.Lo);
        }

        /// <summary>
        /// Maps field for field, and AsProto reverses it.
        /// </summary>
        public static PlexusContextDto AsDto(this Context context)
        {
            return new PlexusContextDto(context.Id, context.Own, context.Kind);
        }

        public static Context AsProto(this PlexusContextDto context)
        {
            return new Context() { Id = context.Id, Own = context.Own, Kind = context.Kind };
        }
    }
}
