using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
	/// <summary>
	/// The verbose Json Enum value serialization strategy.
	/// </summary>
	internal sealed class VerboseEnumStrategy : IEnumValueStrategy
	{
		/// <summary>
		/// Gets a serialized representation of an enumeration value.
		/// </summary>
		/// <param name="field">The enum field.</param>
		/// <param name="dictionary">The current project dictionary.</param>
		/// <param name="value">The enumeration value.</param>
		/// <returns>The serialized representation of an enumeration value.</returns>
		public string GetStringValue(IEnumField field, IMetadataDictionary dictionary, int value)
		{
			// The enumeration name is written instead of its number; a value that is not defined
			// throws.
			return EnumHelper.GetEntry(value, field, dictionary).Name;
		}

		/// <summary>
		/// Gets an enumeration value from a given string.
		/// </summary> 
		/// <param name="field">The enum field.</param>
		/// <param name="dictionary">The current project dictionary.</param>
		/// <param name="name">A serialized representation of an enumeration value.</param>
		/// <returns>The enumeration value.</returns>
		public int GetValue(IEnumField field, IMetadataDictionary dictionary, string name)
		{
			// Names are matched with exact, case-sensitive comparison against the enumeration
			// entries.
			return EnumHelper.GetEntry(name, field, dictionary).Value;
		}
	}
}
