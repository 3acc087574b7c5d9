namespace GarlaTro.Core.Providers
{
    /// <summary>
    /// Converts a value of one type into another.
    /// </summary>
    internal interface IValueDecorator<in TFrom, out TTo>
    {
        TTo Decorate(TFrom value);
    }

    /// <summary>
    /// Decorates a value, giving one of the same type.
    /// </summary>
    internal interface IValueDecorator<T> : IValueDecorator<T, T>
    {
    }
}
