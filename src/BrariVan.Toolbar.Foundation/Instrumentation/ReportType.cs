namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// Which gathering period an application RAM report closes (see RamWatchingSettings): the one
    /// after launch or a regular one. Web apps send it by name; a name that parses as Unknown is
    /// dropped.
    /// </summary>
    public enum ReportType
    {
        Unknown,
        Launch,
        Regular
    }
}
