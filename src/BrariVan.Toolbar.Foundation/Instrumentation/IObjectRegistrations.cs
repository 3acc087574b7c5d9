namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// Registry of live objects: the Autofac modules report every convention-registered instance
    /// they activate here, under a category such as "Services" or "View Models".
    /// </summary>
    public interface IObjectRegistrations
    {
        void Register(object instance, string category);
    }

    /// <summary>
    /// Read side of the object registry.
    /// </summary>
    public interface IActiveObjectsInformation
    {
    }
}
