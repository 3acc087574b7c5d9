namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Converts the <typeparamref name="TSource"/> into <typeparamref name="TTarget"/>
    /// </summary>
    public interface IConverter<in TSource, out TTarget>
    {
        /// <summary>
        /// Turns one source value into one target value.
        /// </summary>
        TTarget Convert(TSource source);
    }
}
