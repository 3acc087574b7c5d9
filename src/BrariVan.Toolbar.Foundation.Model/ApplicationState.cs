namespace BrariVan.Toolbar.Foundation.Model
{
    /// <summary>
    /// The state of an application across its instances; Stopped is the default, the state of an
    /// application nothing has launched yet.
    /// </summary>
    public enum ApplicationState
    {
        Stopped,
        Starting,
        Running
    }
}
