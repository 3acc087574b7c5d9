namespace BrariVan.Toolbar.Foundation.Diff.VCDiff
{
    /// <summary>
    /// A VCDIFF code table: 256 entries, each a pair of instructions (RFC 3284, section 5.4).
    /// </summary>
    internal sealed class CodeTable
    {
        private const int Entries = 256;

        /// <summary>
        /// The default code table of RFC 3284, section 5.6, made for near and same caches of 4
        /// and 3 (copy modes 0 to 8).
        /// </summary>
        internal static readonly byte[] DefaultBytes = BuildDefault();

        internal static readonly CodeTable Default = new CodeTable(DefaultBytes);

        private readonly Instruction[,] _entries = new Instruction[Entries, 2];

        /// <summary>
        /// Reads a table from its string form (RFC 3284, section 7): the arrays inst1, inst2,
        /// size1, size2, mode1 and mode2 of 256 bytes each.
        /// </summary>
        internal CodeTable(byte[] bytes)
        {
            if (bytes.Length != Entries * 6)
            {
                throw new VcdiffFormatException("A code table must be " + Entries * 6 + " bytes long.");
            }

            for (var index = 0; index < Entries; index++)
            {
                for (var half = 0; half < 2; half++)
                {
                    var type = bytes[half * Entries + index];
                    if (type > (byte)InstructionType.Copy)
                    {
                        throw new VcdiffFormatException("Invalid instruction type " + type + " in the code table.");
                    }

                    _entries[index, half] = new Instruction((InstructionType)type, bytes[(2 + half) * Entries + index], bytes[(4 + half) * Entries + index]);
                }
            }
        }

        internal Instruction this[int index, int half] => _entries[index, half];

        private static byte[] BuildDefault()
        {
            var bytes = new byte[Entries * 6];
            var index = 0;

            Set(bytes, index++, 0, InstructionType.Run, 0, 0);

            for (var size = 0; size <= 17; size++)
            {
                Set(bytes, index++, 0, InstructionType.Add, size, 0);
            }

            for (var mode = 0; mode <= 8; mode++)
            {
                Set(bytes, index++, 0, InstructionType.Copy, 0, mode);
                for (var size = 4; size <= 18; size++)
                {
                    Set(bytes, index++, 0, InstructionType.Copy, size, mode);
                }
            }

            for (var mode = 0; mode <= 5; mode++)
            {
                for (var addSize = 1; addSize <= 4; addSize++)
                {
                    for (var copySize = 4; copySize <= 6; copySize++)
                    {
                        Set(bytes, index, 0, InstructionType.Add, addSize, 0);
                        Set(bytes, index++, 1, InstructionType.Copy, copySize, mode);
                    }
                }
            }

            for (var mode = 6; mode <= 8; mode++)
            {
                for (var addSize = 1; addSize <= 4; addSize++)
                {
                    Set(bytes, index, 0, InstructionType.Add, addSize, 0);
                    Set(bytes, index++, 1, InstructionType.Copy, 4, mode);
                }
            }

            for (var mode = 0; mode <= 8; mode++)
            {
                Set(bytes, index, 0, InstructionType.Copy, 4, mode);
                Set(bytes, index++, 1, InstructionType.Add, 1, 0);
            }

            return bytes;
        }

        private static void Set(byte[] bytes, int index, int half, InstructionType type, int size, int mode)
        {
            bytes[half * Entries + index] = (byte)type;
            bytes[(2 + half) * Entries + index] = (byte)size;
            bytes[(4 + half) * Entries + index] = (byte)mode;
        }
    }
}
