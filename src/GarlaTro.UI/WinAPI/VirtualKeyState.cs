/*
 * Wraps a 16-bit key state and reports the key as pressed when the high bit, 0x8000, is set.
 */
namespace GarlaTro.UI.WinAPI
{
    public sealed class VirtualKeyState
    {
        private readonly short _keyState;
        public VirtualKeyState(short keyState)
        {
            _keyState = keyState;
        }
        public bool IsPressed { get { return (_keyState & 0x8000) > 0; } }
    }
}
