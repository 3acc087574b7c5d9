using System;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// The window (in this process, or a remote one) that shows a Magneto window component.
    /// </summary>
    internal interface IMagnetoWindow
    {
        IntPtr Handle { get; }
    }
}
