/*
 * Two exit choices that Json.NET writes as their names, such as "ExitWithSave", rather than as
 * numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.Foundation
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DontAskExitSelectionResult
    {
        ExitWithoutSave,
        ExitWithSave
    }
}
