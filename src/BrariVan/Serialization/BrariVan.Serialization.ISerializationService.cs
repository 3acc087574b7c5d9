using System;

namespace BrariVan.Serialization
{
    /// <summary>
    ///   Is used to serialize user preferences.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     <see cref="ISerializationService" /> is used by 
    ///     <see cref="Autobahn.FX.UserPreferences.Contracts.LayoutManagement.ILayoutManager" /> implementations to serialize
    ///     user preferences. 
    ///   </para>
    /// </remarks>
    /// <threadsafety static="true" instance="true" />
    public interface ISerializationService 
    {
        /// <summary>
        ///   Deserializes the preferences.
        /// </summary>
        /// <typeparam name="T">Object typed used during serialization.</typeparam>
        /// <param name="data"><see cref="T:Byte[]" /> data to deserialize <seealso cref="SerializePreferences{T}" />.</param>
        /// <returns>
        ///   A <see cref="T" /> object containing the deserialized data.
        /// </returns>
        T DeserializePreferences<T>(byte[] data);

        /// <summary>
        ///   Serializes the preferences.
        /// </summary>
        /// <typeparam name="T">Type of the data to be serialized.</typeparam>
        /// <param name="preferences">Data to be serialized.</param>
        /// <returns>
        ///   A <see cref="T:Byte[]" /> containing serialized data.
        /// </returns>
        byte[] SerializePreferences<T>(T preferences);
    }
}
