namespace GarlaTro.Core.Providers
{
    /// <summary>
    /// Converts a value of one type into another.
    /// </summary>
    internal interface IValueDecorator<in TFrom, out TTo>
    {
        TTo Decorate(TFrom value);
    }
}
