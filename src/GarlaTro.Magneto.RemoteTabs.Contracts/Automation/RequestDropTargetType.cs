/*
 * Drop positions relative to a target. StringEnumConverter writes them to JSON by name, so
 * renaming a member changes the wire text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation
{
    /// <summary>
    /// Defines drop target type.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RequestDropTargetType
    {
        Left,
        Top,
        Right,
        Bottom,
        Inside
    }
}
