/*
 * Exposes a window's native handle and its settable native owner handle.
 */
using System;

namespace GarlaTro.UI.Contracts.Windows
{
    public interface IWindowInteropPart
    {
        IntPtr Handle { get; }
        IntPtr OwnerHandle { get; set; }
    }
}
