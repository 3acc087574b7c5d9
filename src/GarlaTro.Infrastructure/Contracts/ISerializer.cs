namespace GarlaTro.Infrastructure.Contracts
{
    /// <summary>
    /// Represents a service for serialization and deserialization.
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// Serializes instance into string.
        /// </summary>
        /// <typeparam name="T">Instance type.</typeparam>
        /// <param name="instance">Instance instance.</param>
        string SerializeToString<T>(T instance);

        /// <summary>
        /// Deserializes instance from string.
        /// </summary>
        /// <typeparam name="T">Instance type.</typeparam>
        /// <param name="value">Serialized representation of instance.</param>
        T DeserializeFromString<T>(string value);
    }
}
