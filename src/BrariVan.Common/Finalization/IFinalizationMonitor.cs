namespace BrariVan.Common.Finalization
{
    /// <summary>
    /// Watches registered objects and reports those that are not finalized in time.
    /// </summary>
    public interface IFinalizationMonitor
    {
        void Register(string description, object target);
    }
}
