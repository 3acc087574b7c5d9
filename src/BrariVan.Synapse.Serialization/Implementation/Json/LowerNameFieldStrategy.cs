using System;
using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
	/// <summary>
	/// This strategy converts a given name to "lower camel case".
	/// </summary>
	internal sealed class LowerNameFieldStrategy : IFieldNameStrategy
	{
		/// <summary>
		/// See base documentation.
		/// </summary>
		public string GetName(IField name)
		{
			// Only the first character is changed, for example "EventId" becomes "eventId"; an
			// empty name throws.
			char capitalFirst = Char.ToLower(name.Name[0]);
			String remainder = name.Name.Substring(1, name.Name.Length - 1);
			return capitalFirst + remainder;
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public string GetFieldName(string value)
		{
			// Reverses GetName for the first character only; an empty value throws.
			return Char.ToUpper(value[0]) + value.Substring(1, value.Length - 1);
		}
	}
}
