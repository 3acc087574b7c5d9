/*
 * Defines ComponentResourceKey values for message box icons and circle brushes, all scoped to
 * ShellMessageBoxIcons. Each icon kind has a regular key and a Small key. Each kind also has an
 * alias field that holds the very same key object as its regular key, so either name finds one
 * resource. The brush keys at the end cover grey, red, yellow and green in fill and stroke
 * variants.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries.Shell
{
    /// <summary>
    /// This class contains the image keys used for message box icons
    /// </summary>
    public static class ShellMessageBoxIcons
    {
        #region contact_used

        public static readonly ResourceKey MessageContactKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageContact");
        public static readonly ResourceKey MessageContactSmallKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageContactSmall");
        /// <summary>
        /// Static field initializers run in textual order, so each alias must stay below the field
        /// it copies. Otherwise it would read that field before it is set and stay null.
        /// </summary>
        public static readonly ResourceKey PhoneKey = MessageContactKey;

        #endregion
        #region save_used

        public static readonly ResourceKey MessageSaveKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageSave");
        public static readonly ResourceKey MessageSaveSmallKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageSaveSmall");
        public static readonly ResourceKey DiskKey = MessageSaveKey;

        #endregion
        #region help_used

        public static readonly ResourceKey MessageHelpKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageHelp");
        public static readonly ResourceKey MessageHelpSmallKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageHelpSmall");
        /// <summary>
        /// MessageBoxQuestionKey, MessageBoxErrorKey, MessageBoxHandKey, MessageBoxCheckKey and
        /// MessageBoxExclamationKey each alias the regular key of their group. A dictionary entry
        /// under the regular key therefore also serves the alias, and no separate entry is needed.
        /// </summary>
        public static readonly ResourceKey MessageBoxQuestionKey = MessageHelpKey;

        #endregion
        #region error_used

        /// <summary>
        /// The Small variants are distinct keys, not aliases, so each needs its own dictionary
        /// entry.
        /// </summary>
        public static readonly ResourceKey MessageErrorKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageError");
        public static readonly ResourceKey MessageErrorSmallKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageErrorSmall");
        public static readonly ResourceKey MessageBoxErrorKey = MessageErrorKey;
        #endregion
        #region reject_used

        public static readonly ResourceKey MessageRejectKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageReject");
        public static readonly ResourceKey MessageRejectSmallKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageRejectSmall");
        public static readonly ResourceKey MessageBoxHandKey = MessageRejectKey;
        #endregion
        #region success_in_use

        public static readonly ResourceKey MessageSuccessKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageSuccess");
        public static readonly ResourceKey MessageSuccessSmallKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageSuccessSmall");
        public static readonly ResourceKey MessageBoxCheckKey = MessageSuccessKey;
        #endregion
        #region warning_used

        public static readonly ResourceKey MessageWarningKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageWarning");
        public static readonly ResourceKey MessageWarningSmallKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "MessageWarningSmall");
        public static readonly ResourceKey MessageBoxExclamationKey = MessageWarningKey;
        #endregion
        #region grey
        /// <summary>
        /// Fill brush keys, one per colour. Each is a separate key, unlike the icon aliases above.
        /// </summary>
        public static readonly ResourceKey GreyImageCircleBrushKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons),"GreyImageCircleBrush");
        public static readonly ResourceKey RedImageCircleBrushKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "RedImageCircleBrush");
        public static readonly ResourceKey YellowImageCircleBrushKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "YellowImageCircleBrush");
        public static readonly ResourceKey GreenImageCircleBrushKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "GreenImageCircleBrush");
        /// <summary>
        /// Stroke brush keys mirror the fill keys colour for colour, and each has its own string.
        /// </summary>
        public static readonly ResourceKey GreyImageStrokeCircleBrushKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "GreyImageStrokeCircleBrush");
        public static readonly ResourceKey RedImageStrokeCircleBrushKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "RedImageStrokeCircleBrush");
        public static readonly ResourceKey YellowImageStrokeCircleBrushKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "YellowImageStrokeCircleBrush");
        public static readonly ResourceKey GreenImageStrokeCircleBrushKey = new ComponentResourceKey(typeof(ShellMessageBoxIcons), "GreenImageStrokeCircleBrush");


        #endregion
    }
}
