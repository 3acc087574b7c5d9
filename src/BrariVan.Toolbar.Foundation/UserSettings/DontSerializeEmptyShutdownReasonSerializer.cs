/*
 * Writes a ShutdownReason attribute only when it has a value. Empty or unparsable attribute text
 * reads back as null.
 */
using System;

namespace BrariVan.Toolbar.Foundation.UserSettings
{
    public class DontSerializeEmptyShutdownReasonSerializer : DontSerializeEmptySerializer<ShutdownReason?>
    {
        protected override bool IsNull(ShutdownReason? value)
        {
            return !value.HasValue;
        }

        protected override ShutdownReason? FromString(string value)
        {
            // Enum.TryParse also accepts numeric text, so "3" parses even if no member has that
            // value.
            if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, out ShutdownReason result))
            {
                return result;
            }
            return null;
        }
    }
}
