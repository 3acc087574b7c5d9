namespace GarlaTro.Application.Settings
{
    /// <summary>
    /// Provides base abstraction for settings.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// Gets value as object.
        /// </summary>
        object ObjectValue { get; }
    }

    /// <summary>
    /// Provides base abstraction for settings.
    /// </summary>
    /// <typeparam name="T">Setting value type.</typeparam>
    public interface ISettings<T> : ISettings
    {
        /// <summary>
        /// Gets setting value.
        /// </summary>
        T Value { get; }

        /// <summary>
        /// Gets is value specified settings is default value.
        /// </summary>
        bool IsDefaultValue { get; }
    }
}
