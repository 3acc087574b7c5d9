using System.Runtime.InteropServices.ComTypes;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The browser's IConnectionPointContainer: attaches and detaches event sinks by the sink
    /// interface's id.
    /// </summary>
    public class ConnectionPointContainerWrapper : ComObjectWrapper<IConnectionPointContainer>
    {
        public ConnectionPointContainerWrapper(IConnectionPointContainer comObject)
            : base(comObject)
        {
        }

        /// <summary>
        /// Returns the cookie UnAdvise takes.
        /// </summary>
        public int Advise<T>(object sink)
        {
            FindConnectionPoint<T>().Advise(sink, out var cookie);
            return cookie;
        }

        public void UnAdvise<T>(int cookie)
        {
            FindConnectionPoint<T>().Unadvise(cookie);
        }

        private IConnectionPoint FindConnectionPoint<T>()
        {
            var iid = typeof(T).GUID;
            ComObject.FindConnectionPoint(ref iid, out var connectionPoint);
            return connectionPoint;
        }
    }
}
