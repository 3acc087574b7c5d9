/*
 * Stores the layout and exit choices that must survive a restart after session expiry, serialized
 * by YAXLib as attributes on the class element. Every property is nullable or a string, and a
 * missing attribute is ignored, so absent values load as null instead of raising an error.
 */
using YAXLib;
using BrariVan.Toolbar.Foundation;
namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    [YAXSerializableType()]
    internal class SessionExpiredRestartSettings
    {
        [YAXAttributeForClass()]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue=null)]
        public LayoutSelection? SelectedLayoutBeforeRestart { get; set; }

        [YAXAttributeForClass()]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
        public string SelectedLayoutIdBeforeRestart { get; set; }

        [YAXAttributeForClass()]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
        public LayoutSelection? DefaultSelectedActionOnSessionExpiration { get; set; }

        [YAXAttributeForClass()]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
        public LayoutSelection? RememberedLayoutChoiceOnSessionExpiration { get; set; }

        [YAXAttributeForClass()]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
        public DontAskExitSelectionResult? RememberedDontAskExitChoiceOnSessionExpiration { get; set; }
    }
}
