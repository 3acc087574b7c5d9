using System.IO;

namespace BrariVan.Toolbar.Foundation.Diff.VCDiff
{
    /// <summary>
    /// Decodes a VCDIFF delta (RFC 3284) against the original data into the target data.
    /// </summary>
    internal sealed class VcdiffDecoder
    {
        private static readonly byte[] Magic = { 0xD6, 0xC3, 0xC4, 0x00 };

        // Hdr_Indicator bits. VCD_APPHEADER is the extension some encoders use for their own data.
        private const int VcdDecompress = 0x01;
        private const int VcdCodeTable = 0x02;
        private const int VcdAppHeader = 0x04;

        // Win_Indicator bits. VCD_ADLER32 is the extension carrying the Adler-32 checksum of the
        // target window, as a variable-length integer after the section lengths.
        private const int VcdSource = 0x01;
        private const int VcdTarget = 0x02;
        private const int VcdAdler32 = 0x04;

        private readonly Stream _original;
        private readonly Stream _delta;
        private readonly Stream _output;
        private CodeTable _codeTable = CodeTable.Default;
        private AddressCache _addressCache = new AddressCache(4, 3);

        private VcdiffDecoder(Stream original, Stream delta, Stream output)
        {
            _original = original;
            _delta = delta;
            _output = output;
        }

        /// <summary>
        /// Decodes the delta window by window, writing each target window to the output. A window
        /// copying from earlier target data (VCD_TARGET) reads it back from the output, so the
        /// output must be readable and seekable then.
        /// </summary>
        /// <exception cref="VcdiffFormatException">The delta is not valid VCDIFF, is truncated,
        /// does not fit the original, or uses secondary compression.</exception>
        public static void Decode(Stream original, Stream delta, Stream output)
        {
            new VcdiffDecoder(original, delta, output).Decode();
        }

        private void Decode()
        {
            ReadHeader();

            int windowIndicator;
            while ((windowIndicator = _delta.ReadByte()) != -1)
            {
                DecodeWindow(windowIndicator);
            }
        }

        private void ReadHeader()
        {
            foreach (var expected in Magic)
            {
                if (ReadByte(_delta) != expected)
                {
                    throw new VcdiffFormatException("Not a VCDIFF delta: wrong magic bytes or version.");
                }
            }

            var headerIndicator = ReadByte(_delta);
            if ((headerIndicator & ~(VcdDecompress | VcdCodeTable | VcdAppHeader)) != 0)
            {
                throw new VcdiffFormatException("Invalid header indicator.");
            }

            if ((headerIndicator & VcdDecompress) != 0)
            {
                // The secondary compressor's id; a window that uses it is refused below.
                ReadByte(_delta);
            }

            if ((headerIndicator & VcdCodeTable) != 0)
            {
                ReadCodeTable();
            }

            if ((headerIndicator & VcdAppHeader) != 0)
            {
                ReadBytes(_delta, ReadInt(_delta));
            }
        }

        /// <summary>
        /// An application-defined code table: the sizes of the near and same caches, then the
        /// table's string form as a VCDIFF delta against the default table's.
        /// </summary>
        private void ReadCodeTable()
        {
            var length = ReadInt(_delta);
            var nearSize = ReadByte(_delta);
            var sameSize = ReadByte(_delta);
            var tableDelta = ReadBytes(_delta, length - 2);

            using (var table = new MemoryStream())
            {
                Decode(new MemoryStream(CodeTable.DefaultBytes, false), new MemoryStream(tableDelta), table);
                _codeTable = new CodeTable(table.ToArray());
            }

            _addressCache = new AddressCache(nearSize, sameSize);
        }

        private void DecodeWindow(int windowIndicator)
        {
            if ((windowIndicator & ~(VcdSource | VcdTarget | VcdAdler32)) != 0 || (windowIndicator & VcdSource) != 0 && (windowIndicator & VcdTarget) != 0)
            {
                throw new VcdiffFormatException("Invalid window indicator.");
            }

            var sourceSegment = new byte[0];
            if ((windowIndicator & (VcdSource | VcdTarget)) != 0)
            {
                var segmentLength = ReadInt(_delta);
                var segmentPosition = ReadInt(_delta);
                sourceSegment = ReadSegment((windowIndicator & VcdSource) != 0 ? _original : _output, segmentPosition, segmentLength);
            }

            // The length of the rest of the window's encoding; the section lengths below give it too.
            ReadInt(_delta);
            var target = new byte[ReadInt(_delta)];
            if (ReadByte(_delta) != 0)
            {
                throw new VcdiffFormatException("Secondary compression is not supported.");
            }

            var dataLength = ReadInt(_delta);
            var instructionsLength = ReadInt(_delta);
            var addressesLength = ReadInt(_delta);
            var checksum = (windowIndicator & VcdAdler32) != 0 ? (int?)(uint)ReadInteger(_delta, uint.MaxValue) : null;

            var data = new MemoryStream(ReadBytes(_delta, dataLength));
            var instructions = new MemoryStream(ReadBytes(_delta, instructionsLength));
            var addresses = new MemoryStream(ReadBytes(_delta, addressesLength));

            _addressCache.Reset();
            var position = 0;
            while (instructions.Position < instructions.Length)
            {
                var index = ReadByte(instructions);
                for (var half = 0; half < 2; half++)
                {
                    var instruction = _codeTable[index, half];
                    if (instruction.Type == InstructionType.NoOp)
                    {
                        continue;
                    }

                    var size = instruction.Size == 0 ? ReadInt(instructions) : instruction.Size;
                    if (size > target.Length - position)
                    {
                        throw new VcdiffFormatException("An instruction runs past the end of the target window.");
                    }

                    switch (instruction.Type)
                    {
                        case InstructionType.Add:
                            ReadExactly(data, target, position, size);
                            break;
                        case InstructionType.Run:
                            var value = ReadByte(data);
                            for (var i = 0; i < size; i++)
                            {
                                target[position + i] = value;
                            }
                            break;
                        default:
                            // Addresses run through the source segment, then the target window;
                            // a copy may overlap the bytes it is writing.
                            var address = _addressCache.DecodeAddress(sourceSegment.Length + position, instruction.Mode, addresses);
                            for (var i = 0; i < size; i++, address++)
                            {
                                target[position + i] = address < sourceSegment.Length ? sourceSegment[address] : target[address - sourceSegment.Length];
                            }
                            break;
                    }

                    position += size;
                }
            }

            if (position != target.Length)
            {
                throw new VcdiffFormatException("The window's instructions do not fill its target window.");
            }

            if (checksum != null && Adler32.ComputeChecksum(1, target) != checksum)
            {
                throw new VcdiffFormatException("The target window does not match its checksum.");
            }

            _output.Write(target, 0, target.Length);
        }

        private static byte[] ReadSegment(Stream stream, int position, int length)
        {
            if ((long)position + length > stream.Length)
            {
                throw new VcdiffFormatException("The source segment lies outside its file.");
            }

            var end = stream.Position;
            stream.Position = position;
            var segment = ReadBytes(stream, length);
            stream.Position = end;
            return segment;
        }

        internal static byte ReadByte(Stream stream)
        {
            var value = stream.ReadByte();
            if (value == -1)
            {
                throw new VcdiffFormatException("Unexpected end of the delta.");
            }

            return (byte)value;
        }

        /// <summary>
        /// An RFC 3284 integer: big-endian base 128, the high bit of each byte but the last set.
        /// </summary>
        internal static int ReadInt(Stream stream)
        {
            return (int)ReadInteger(stream, int.MaxValue);
        }

        private static long ReadInteger(Stream stream, long maximum)
        {
            long value = 0;
            byte next;
            do
            {
                next = ReadByte(stream);
                value = (value << 7) | (next & 0x7Fu);
                if (value > maximum)
                {
                    throw new VcdiffFormatException("An integer of the delta is too large.");
                }
            }
            while ((next & 0x80) != 0);

            return value;
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            if (count < 0)
            {
                throw new VcdiffFormatException("Invalid length.");
            }

            var bytes = new byte[count];
            ReadExactly(stream, bytes, 0, count);
            return bytes;
        }

        private static void ReadExactly(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                var read = stream.Read(buffer, offset, count);
                if (read == 0)
                {
                    throw new VcdiffFormatException("Unexpected end of the delta.");
                }

                offset += read;
                count -= read;
            }
        }
    }
}
