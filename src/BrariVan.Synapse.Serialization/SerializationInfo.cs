using BrariVan.Synapse.Helpers;

namespace BrariVan.Synapse.Serialization
{
	/// <summary>
	/// This class contains information about serializer.
	/// Type and version are included.
	/// </summary>
	public sealed class SerializationInfo
	{
		/// <summary>
		/// Generic binary serialization info.
		/// </summary>
		public readonly static SerializationInfo GenericBinary = new SerializationInfo(SerializationType.Binary, 1);

		/// <summary>
		/// Generic json serialization info.
		/// </summary>
		public readonly static SerializationInfo GenericJson = new SerializationInfo(SerializationType.Json, 1);

		/// <summary>
		/// Verbose json serialization info.
		/// </summary>
		public readonly static SerializationInfo VerboseJson = new SerializationInfo(SerializationType.Json, 2);

		/// <summary>
		/// Common event format JSON serialization info.
		/// </summary>
		public readonly static SerializationInfo CefJson = new SerializationInfo(SerializationType.Json, 3);

		/// <summary>
		/// The constructor is private, so the four static fields are the only instances; Equals
		/// compares by value, so code that takes a deserialized copy still matches them.
		/// </summary>
		private SerializationInfo(SerializationType type,
			int version)
		{
			Type = type;
			Version = version;
		}

		/// <summary>
		/// Serialization type.
		/// </summary>
		public SerializationType Type { get; private set; }
			
		/// <summary>
		/// Serialization version.
		/// </summary>
		public int Version { get; private set; }

		/// <summary>
		/// See base documentation.
		/// </summary>
		public override bool Equals(object obj)
		{
			return Equals(obj as SerializationInfo);
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public override int GetHashCode()
		{
			// Type and version are both hashed, so that instances equal under Equals have the same
			// hash code.
			return HashCodeHelper.Combine(Type.GetHashCode(), Version);
		}

		/// <summary>
		/// Checks whether this object is equal to a given object.
		/// </summary>
		/// <param name="other">Another encoder info.</param>
		/// <returns>True if equal.</returns>
		public bool Equals(SerializationInfo other)
		{
			// Versions are numbered per type, so equal numbers with different types, such as
			// binary 1 and JSON 1, are never equal.
			return other != null && Type == other.Type && Version == other.Version;
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public override string ToString()
		{
			return $"(Type = {Type}, Version = {Version})";
		}
	}
}
