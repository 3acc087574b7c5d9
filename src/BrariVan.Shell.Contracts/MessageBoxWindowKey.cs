/*
 * Window key identified by a message text plus a layout. Two keys built from the same text and an
 * equal layout compare equal and hash alike.
 */
using BrariVan.Common.Helpers;

namespace BrariVan.Shell.Contracts
{
    public class MessageBoxWindowKey : WindowKey
    {
        private readonly string _message;
        private readonly IPortletLayout _portletLayout;

        public MessageBoxWindowKey(string message, IPortletLayout portletLayout)
        {
            _message = message;
            _portletLayout = portletLayout;
        }

        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares, so equal keys get equal hash
            // codes.
            return HashCodeHelper.GetHashCode(_portletLayout, _message);
        }

        public override bool Equals(object obj)
        {
            // The as-cast also accepts subclasses. A null message on both sides counts as equal,
            // because string.Equals(null, null) is true.
            var other = obj as MessageBoxWindowKey;
            if (other == null)
            {
                return false;
            }

            return string.Equals(other._message, _message) && Equals(other._portletLayout, _portletLayout);
        }
    }
}
