/*
 * Treats null and empty strings alike as absent, so neither is written, and an empty attribute
 * reads back as null.
 */
namespace BrariVan.Toolbar.Foundation.UserSettings
{
    public class DontSerializeEmptyStringSerializer : DontSerializeEmptySerializer<string>
    {
        protected override bool IsNull(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        protected override string FromString(string value)
        {
            return value;
        }
    }
}
