/*
 * Holds settings remembered between sessions: the last user name and login types, the applications
 * to reopen, and two further values. YAXLib serializes it, mostly as attributes on one element.
 */
using YAXLib;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation.UserSettings
{
    [YAXSerializableType]
    public struct ToolbarSettings
    {
        private string[] _applicationsToRestore;

        [YAXAttributeForClass]
        public string LastUserName { get; set; }

        /// <summary>
        /// Stored under the attribute name LoginType; both login type properties use
        /// LoginTypeCustomSerializer, so a null value leaves the attribute out.
        /// </summary>
        [YAXSerializeAs("LoginType")]
        [YAXAttributeForClass]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
        [YAXCustomSerializer(typeof(LoginTypeCustomSerializer))]
        public LoginType? LastLoginType { get; set; }

        [YAXAttributeForClass]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
        [YAXCustomSerializer(typeof(LoginTypeCustomSerializer))]
        public LoginType? LastTwoFALoginType { get; set; }

        [YAXCollection(YAXCollectionSerializationTypes.Serially, SeparateBy = ";",
            IsWhiteSpaceSeparator = false)]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
        public string[] ApplicationsToRestore
        {
            // Never returns null, even for default(ToolbarSettings); the text "Mail;Chat App"
            // loads as two entries, "Mail" and "Chat App", because ";" is the only separator and
            // spaces are kept.
            get { return _applicationsToRestore ?? new string[]{}; }
            set { _applicationsToRestore = value; }
        }

        [YAXAttributeForClass]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = false)]
        public bool HasWebSsoLessApplications { get; set; }

        [YAXAttributeForClass]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
        [YAXCustomSerializer(typeof(DontSerializeEmptyStringSerializer))]
        public string FeatureBranchKey { get; set; }
    }
}
