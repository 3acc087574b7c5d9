using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
	/// <summary>
	/// This strategy converts a given name to a name.
	/// </summary>
	internal sealed class NopFieldNameStrategy : IFieldNameStrategy
	{
		/// <summary>
		/// See base documentation.
		/// </summary>
		public string GetName(IField name)
		{
			// Names are passed through unchanged, so the JSON keys keep the case of the model's
			// field names.
			return name.Name;
		}

		/// <summary>
		/// See base documentation.
		/// </summary>
		public string GetFieldName(string value)
		{
			return value;
		}
	}
}
