namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Marks a provider of values of type T looked up by a key of type TKey.
    /// </summary>
    public interface IKeyedProvider<in TKey, out T>
    {
    }
}
