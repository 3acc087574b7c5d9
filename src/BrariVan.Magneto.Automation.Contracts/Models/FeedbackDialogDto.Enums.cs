/*
 * Declares enums carried by automation messages: MainWindowPopupState crosses WCF by EnumMember
 * name, and FeedbackDialogActionType is written to JSON as names.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Magneto.Automation.Contracts.Models
{
    [DataContract]
    public enum MainWindowPopupState
    {
        [EnumMember]
        Closed,
        [EnumMember]
        HasItems,
        [EnumMember]
        NoItems,
        [EnumMember]
        EmptySearch
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum FeedbackDialogActionType
    {
        Extra,
        Primary,
        Secondary
    }
}
