namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// Object registry that keeps nothing; processes that do not track their objects register it.
    /// </summary>
    public class NoOpObjectsRegistrations : IObjectRegistrations, IActiveObjectsInformation
    {
        public void Register(object instance, string category)
        {
        }
    }
}
