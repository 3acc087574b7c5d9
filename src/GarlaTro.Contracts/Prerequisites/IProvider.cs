namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Marks a provider of values of type T.
    /// </summary>
    public interface IProvider<out T>
    {
    }
}
