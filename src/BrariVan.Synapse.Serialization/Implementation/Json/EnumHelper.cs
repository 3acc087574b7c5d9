using System;
using System.Linq;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
	/// <summary>
	/// The enumeration helper.
	/// </summary>
	internal static class EnumHelper
	{
		/// <summary>
		/// Gets an enumeration entry by name.
		/// </summary>
		/// <param name="name"> The enumeration record name (e.g. "Debug", "Info"). </param>
		/// <param name="field"> The field, contains an enumeration name. </param>
		/// <param name="dictionary"> The metadata dictionary, contains an enumeration definition. </param>
		/// <returns> Returns an enumeration entry. </returns>
		public static IEnumerationEntry GetEntry(string name, IEnumField field, IMetadataDictionary dictionary)
		{
			// SingleOrDefault throws when two entries share a name, so duplicate names in an
			// enumeration make both lookups fail, not only this one.
			IEnumerationEntry entry = dictionary
				.GetEnumeration(field.Enumeration, dictionary.SuperUser)
				.Entries.SingleOrDefault(e => e.Name == name);

			if (entry == null)
			{
				throw new ArgumentException(
					$"Cannot find an enumeration entry that corresponds to '{name}' name");
			}

			return entry;
		}

		/// <summary>
		/// Gets an enumeration entry by value.
		/// </summary>
		/// <param name="value"> The enumeration record numeric value (e.g. 0 for "Database" or 1 for "Oracle"). </param>
		/// <param name="field"> The field, contains an enumeration name. </param>
		/// <param name="dictionary"> The metadata dictionary, contains an enumeration definition. </param>
		/// <returns> Returns an enumeration entry. </returns>
		public static IEnumerationEntry GetEntry(int value, IEnumField field, IMetadataDictionary dictionary)
		{
			// A value that is missing raises ArgumentException; a value found more than once
			// raises InvalidOperationException from SingleOrDefault.
			IEnumerationEntry entry = dictionary
				.GetEnumeration(field.Enumeration, dictionary.SuperUser)
				.Entries.SingleOrDefault(e => e.Value == value);

			if (entry == null)
			{
				throw new ArgumentException(
					$"Cannot find an enumeration entry that corresponds to '{value}' value");
			}

			return entry;
		}
	}
}
