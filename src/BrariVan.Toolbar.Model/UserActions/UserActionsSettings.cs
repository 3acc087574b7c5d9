/*
 * Serializable list of handled user action ids, written as one semicolon-separated value and read
 * as empty when absent.
 */
using System.Diagnostics.CodeAnalysis;
using YAXLib;

namespace BrariVan.Toolbar.Model.UserActions;

[YAXSerializableType]
public class UserActionsSettings
{
    [YAXErrorIfMissed(YAXExceptionTypes.Ignore)]
    [YAXCollection(YAXCollectionSerializationTypes.Serially, SeparateBy = ";", IsWhiteSpaceSeparator = false)]
    [SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
    public long[] HandledIds
    {
        // Never returns null; a missing or null value reads as an empty array.
        get => _handledIds ?? [];
        set => _handledIds = value;
    }

    private long[]? _handledIds;
}
