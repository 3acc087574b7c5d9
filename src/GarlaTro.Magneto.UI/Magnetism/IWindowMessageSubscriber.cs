namespace GarlaTro.Magneto.UI.Magnetism
{
    using System;

    /// <summary>
    /// Hands a window's messages to its magnetism controller until the subscription is disposed.
    /// </summary>
    internal interface IWindowMessageSubscriber
    {
        IDisposable Subscribe(IntPtr windowHandle, IWindowMagnetismController controller);
    }
}
