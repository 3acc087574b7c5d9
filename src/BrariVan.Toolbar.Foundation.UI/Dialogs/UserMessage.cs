/*
 * Holds the text, icon, buttons and display options of a message for the user, keeping the title
 * and body as format strings until Format fills them. MessageTitle and Message stay null until
 * Format is called. Equality and hashing use only the window title, both format strings and the
 * formatted Message. As a result, messages that differ only in icon, buttons or MessageTitle
 * compare equal.
 */
using System;
using System.Linq;
using System.Text;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
    public class UserMessage
    {
        public UserMessage(
            string windowTitle, 
            string messageTitleFormat,
            string messageFormat,
            FeedbackIcon messageBoxImage, 
            string description, 
            string primaryButtonText,
            string secondaryButtonText = null,
            bool isTopMost = false,
            bool noCrossButton = false,
            FeedbackLinks feedbackLinks = FeedbackLinks.None)
        {
            WindowTitle = windowTitle;
            MessageTitleFormat = messageTitleFormat;
            MessageFormat = messageFormat;
            MessageBoxImage = messageBoxImage;
            Description = description;
            PrimaryButtonText = primaryButtonText;
            SecondaryButtonText = secondaryButtonText;
            IsTopMost = isTopMost;
            NoCrossButton = noCrossButton;
            FeedbackLinks = feedbackLinks;
        }

        public string WindowTitle { get; }
        public string MessageTitle { get; private set; }
        public string MessageTitleFormat { get; }
        public string MessageFormat { get; }
        public FeedbackIcon MessageBoxImage { get; }
        public string Description { get; }
        public string PrimaryButtonText { get; }
        public string SecondaryButtonText { get; }
        public string Message { get; private set; }
        public bool IsTopMost { get; }
        public bool NoCrossButton { get; }
        public FeedbackLinks FeedbackLinks { get; }

        protected bool Equals(UserMessage other)
        {
            return string.Equals(WindowTitle, other.WindowTitle) && string.Equals(MessageTitleFormat, other.MessageTitleFormat) && string.Equals(MessageFormat, other.MessageFormat) && string.Equals(Message, other.Message);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact runtime type match is required, so a subclass instance never equals a base
            // UserMessage with the same text.
            if (obj.GetType() != GetType()) return false;
            return Equals((UserMessage) obj);
        }

        public override int GetHashCode()
        {
            // The unchecked block lets the multiply-and-xor with 397 wrap on overflow instead of
            // throwing, and null fields contribute 0.
            unchecked
            {
                var hashCode = (WindowTitle != null ? WindowTitle.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (MessageTitleFormat != null ? MessageTitleFormat.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (MessageFormat != null ? MessageFormat.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Message != null ? Message.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Each call recomputes both texts from the unchanged format strings. Surplus parameters
        /// are ignored, but too few for the placeholders make string.Format throw.
        /// </summary>
        public void Format(params object[] parameters)
        {
            // The title is formatted with the raw parameters. Only the message parameters are
            // escaped, because Message is treated as markup. For example, "A&B" stays "A&B" in
            // MessageTitle but becomes "A&amp;B" in Message. The format strings themselves are not
            // escaped.
            MessageTitle = string.Format(MessageTitleFormat, parameters);
            // A null argument stays null, and string.Format renders it as an empty string.
            var escapedParams = parameters.Select(EscapeSpecialCharacters).ToArray();
            Message = string.Format(MessageFormat, escapedParams);
        }

        public override string ToString()
        {
            return $"WindowTitle: {WindowTitle}, MessageTitle: {MessageTitle}, Message: {Message}";
        }

        private static string EscapeSpecialCharacters(object parameter)
        {
            if (parameter == null)
            {
                return null;
            }

            // Every argument goes through ToString first, so numbers and other objects are escaped
            // too. The "&" is replaced before the others so that the entities added later are not
            // escaped again: "a<b" becomes "a&lt;b", not "a&amp;lt;b". Single quotes are left as
            // they are.
            var stringBuilder = new StringBuilder(parameter.ToString());
            return stringBuilder
                .Replace("&", "&amp;")
                .Replace("<", "&lt;")
                .Replace(">", "&gt;")
                .Replace("\"", "&quot;") // Quotation mark
                .ToString();
        }
    }
}
