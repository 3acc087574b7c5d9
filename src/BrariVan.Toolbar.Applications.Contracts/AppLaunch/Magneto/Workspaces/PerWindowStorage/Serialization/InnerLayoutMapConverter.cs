/*
 * Writes a map as one JSON string after removing every UfffdString character from its serialized
 * text.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage.Serialization
{
	internal class InnerLayoutMapConverter : StringToStringMapAsStringConverter
	{
		private const string UfffdString = "�";

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteValue(JsonConvert.SerializeObject(value).Replace(UfffdString, ""));
		}
	}
}
