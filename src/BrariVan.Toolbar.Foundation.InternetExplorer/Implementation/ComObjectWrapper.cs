using System;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// Holds one interface of the browser's COM object for ComWebBrowser. Dispose drops the reference;
    /// the root object itself is released by ComWebBrowser.
    /// </summary>
    public abstract class ComObjectWrapper<T> : IDisposable
        where T : class
    {
        protected ComObjectWrapper(T comObject)
        {
            ComObject = comObject;
        }

        public T ComObject { get; private set; }

        public virtual void Dispose()
        {
            ComObject = null;
        }
    }
}
