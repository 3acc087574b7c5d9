/*
 * Immutable value holding one instruction's type, size and mode, all readonly fields that only the
 * constructor sets and the properties read back.
 */
namespace BrariVan.Toolbar.Foundation.Diff.VCDiff
{
    internal struct Instruction
    {
        private readonly InstructionType type;
        private readonly byte size;
        private readonly byte mode;

        internal InstructionType Type => type;

        internal byte Size => size;

        internal byte Mode => mode;

        internal Instruction(InstructionType type, byte size, byte mode)
        {
            this.type = type;
            this.size = size;
            this.mode = mode;
        }
    }
}
