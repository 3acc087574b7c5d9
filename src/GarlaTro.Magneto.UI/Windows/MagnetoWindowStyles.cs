/*
 * Defines resource keys for three window header styles (default, slim, secondary) and one
 * secondary window style. Each key pairs this class's type with a string id, so a resource is
 * found only if it is declared under the same type and id.
 */
using System.Windows;

namespace GarlaTro.Magneto.UI.Windows
{
    internal static class MagnetoWindowStyles
    {
        public static readonly ComponentResourceKey HeaderDefault = new ComponentResourceKey(typeof(MagnetoWindowStyles), "DefaultMagnetoWindowHeader");
        public static readonly ComponentResourceKey HeaderSlim = new ComponentResourceKey(typeof(MagnetoWindowStyles), "SlimMagnetoWindowHeader");
        public static readonly ComponentResourceKey HeaderSecondary = new ComponentResourceKey(typeof(MagnetoWindowStyles), "SecondaryMagnetoWindowHeader");
        public static readonly ComponentResourceKey SecondaryWindowStyle = new ComponentResourceKey(typeof(MagnetoWindowStyles), "SecondaryMagnetoWindow");
    }
}
