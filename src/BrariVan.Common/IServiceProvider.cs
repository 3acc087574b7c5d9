namespace BrariVan.Common
{
    /// <summary>
    /// Gives a service of type <typeparamref name="T"/> each time it is asked.
    /// </summary>
    public interface IServiceProvider<out T>
    {
        T GetService();
    }
}
