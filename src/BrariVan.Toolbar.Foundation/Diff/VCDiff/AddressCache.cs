using System;
using System.IO;

namespace BrariVan.Toolbar.Foundation.Diff.VCDiff
{
    /// <summary>
    /// The near and same caches that decode COPY addresses (RFC 3284, section 5.3). Both start
    /// empty at every window. The decoder makes its own; the container's scan skips it.
    /// </summary>
    [ManualRegistration]
    internal sealed class AddressCache
    {
        private const int SelfMode = 0;
        private const int HereMode = 1;

        private readonly int[] _near;
        private readonly int[] _same;
        private int _nextSlot;

        internal AddressCache(int nearSize, int sameSize)
        {
            _near = new int[nearSize];
            _same = new int[sameSize * 256];
        }

        internal void Reset()
        {
            _nextSlot = 0;
            Array.Clear(_near, 0, _near.Length);
            Array.Clear(_same, 0, _same.Length);
        }

        /// <summary>
        /// Decodes the address of a COPY at <paramref name="here"/> (the source segment's length
        /// plus the target window's position) in the given mode, reading from the addresses section.
        /// </summary>
        internal int DecodeAddress(int here, int mode, Stream addresses)
        {
            int address;
            if (mode == SelfMode)
            {
                address = VcdiffDecoder.ReadInt(addresses);
            }
            else if (mode == HereMode)
            {
                address = here - VcdiffDecoder.ReadInt(addresses);
            }
            else if (mode - 2 < _near.Length)
            {
                address = _near[mode - 2] + VcdiffDecoder.ReadInt(addresses);
            }
            else if (mode - 2 - _near.Length < _same.Length / 256)
            {
                address = _same[(mode - 2 - _near.Length) * 256 + VcdiffDecoder.ReadByte(addresses)];
            }
            else
            {
                throw new VcdiffFormatException("Invalid address mode " + mode + ".");
            }

            if (address < 0 || address >= here)
            {
                throw new VcdiffFormatException("Invalid COPY address " + address + ".");
            }

            Update(address);
            return address;
        }

        private void Update(int address)
        {
            if (_near.Length > 0)
            {
                _near[_nextSlot] = address;
                _nextSlot = (_nextSlot + 1) % _near.Length;
            }

            if (_same.Length > 0)
            {
                _same[address % _same.Length] = address;
            }
        }
    }
}
