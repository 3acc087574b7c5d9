using System.Globalization;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
	/// <summary>
	/// The numeric Json Enum value serialization strategy.
	/// </summary>
	internal sealed class IntEnumStrategy : IEnumValueStrategy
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
			// The result is not used; the call only checks that the value is defined in the
			// enumeration and throws if it is not.
			EnumHelper.GetEntry(value, field, dictionary);
			return value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets an enumeration value from a given string.
		/// </summary> 
		/// <param name="field">The enum field.</param>
		/// <param name="dictionary">The current project dictionary.</param>
		/// <param name="value">A serialized representation of an enumeration value.</param>
		/// <returns>The enumeration value.</returns>
		public int GetValue(IEnumField field, IMetadataDictionary dictionary, string value)
		{
			// int.Parse uses the current culture and throws on text that is not a number, such as
			// an enumeration name written in the verbose style.
			int intValue = int.Parse(value);
			EnumHelper.GetEntry(intValue, field, dictionary);
			return intValue;
		}
	}
}
