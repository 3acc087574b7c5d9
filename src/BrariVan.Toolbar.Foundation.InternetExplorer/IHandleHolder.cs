using System;

namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    /// <summary>
    /// Gives access to the native window handle the browser is hosted in, which should only be read once
    /// IsHandleCreated is true.
    /// </summary>
    public interface IHandleHolder
    {
        bool IsHandleCreated { get; }
        IntPtr Handle { get; }
    }
}
