/*
 * Converts between the protobuf Guid message and System.Guid. The first 8 bytes of the standard
 * Guid byte layout go into lo and the last 8 into hi.
 */
namespace DB.ProtoBuf.Common
{
    public static class CommonExtensions
    {
        public static System.Guid Convert(this Guid guid)
        {
            // A null message, or one with both halves zero, becomes Guid.Empty, so Empty survives
            // a round trip as an all-zero message.
            if (guid == null || (guid.lo == 0 && guid.hi == 0))
            {
                return System.Guid.Empty;
            }

            ulong lo = guid.lo;
            ulong hi = guid.hi;

            uint high1 = (uint)(lo >> 32);
            uint low1 = (uint)(lo & 0xffffffff);
            uint high2 = (uint)(hi >> 32);
            uint low2 = (uint)(hi & 0xffffffff);
            // The low 32 bits of lo become the int part, and its upper 32 bits split into the two
            // shorts; hi supplies the eight trailing bytes, lowest byte first.
            return new System.Guid((int)low1, (short)(high1 & 0xffff), (short)(high1 >> 16), (byte)low2, (byte)(low2 >> 8), (byte)(low2 >> 16), (byte)(low2 >> 24), (byte)high2, (byte)(high2 >> 8), (byte)(high2 >> 16), (byte)(high2 >> 24));
        }

        public static Guid Convert(this System.Guid guid)
        {
            byte[] guidBytes = guid.ToByteArray();

            // BitConverter reads in platform byte order; on little-endian hardware this is the
            // exact inverse of the unpacking above.
            ulong lo = System.BitConverter.ToUInt64(guidBytes, 0);
            ulong hi = System.BitConverter.ToUInt64(guidBytes, 8);
            Guid result = new Guid();
            result.lo = lo;
            result.hi = hi;
            return result;
        }
    }
}
