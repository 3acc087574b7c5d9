namespace BrariVan.Common.Instrumentation
{
    /// <summary>
    /// Publishes objects to the management instrumentation (WMI) and revokes them.
    /// </summary>
    internal interface IInstrumentationManager
    {
        void Publish(object value);

        void Revoke(object value);
    }
}
