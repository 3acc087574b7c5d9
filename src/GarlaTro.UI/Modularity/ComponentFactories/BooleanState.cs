/*
 * Thread-safe boolean kept as 0 or 1 in an int so Interlocked can use it.
 */
using System.Threading;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public struct BooleanState
    {
        private int _value;

        public BooleanState(bool visible)
        {
            _value = visible ? 1 : 0;
        }

        /// <summary>
        /// Comparand -1 never matches, so this is an atomic read.
        /// </summary>
        public bool Value => Interlocked.CompareExchange(ref _value, 0, -1) == 1;

        public bool TrySetValue(bool value)
        {
            var newValue = value ? 1 : 0;
            var comparand = value ? 0 : 1;
            // True only when this call flips the value.
            return Interlocked.CompareExchange(ref _value, newValue, comparand) == comparand;
        }
    }
}
