/*
 * Wraps two named CEF process messages: one carries a host area UiKey, and the other carries the
 * key of an executed menu command. In both, ToMessage writes string arguments under a fixed name.
 * TryParseMessage returns false with a null value when the name differs, and otherwise rebuilds
 * the object from slot 0.
 */
namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    using global::BrariVan.Shell.Contracts.Modularity;

    using Xilium.CefGlue;

    /// <summary>
    /// The message represents a response for retrieving a host area key.
    /// </summary>
    public class HostAreaIdResponseMessage
    {
        private const string Name = "HostAreaIdResponseMessage";

        private HostAreaIdResponseMessage(UiKey hostAreaId)
        {
            HostAreaId = hostAreaId;
        }

        public static HostAreaIdResponseMessage Create(UiKey hostAreaId)
        {
            return new HostAreaIdResponseMessage(hostAreaId);
        }

        public CefProcessMessage ToMessage()
        {
            var message = CefProcessMessage.Create(Name);
            // The UiKey travels as its ToString text in slot 0, and TryParseMessage rebuilds it
            // with UiKey.Create. The round trip therefore holds only if Create accepts what
            // ToString produces.
            message.Arguments.SetString(index: 0, HostAreaId.ToString());
            return message;
        }
        
        public UiKey HostAreaId { get; }

        public static bool TryParseMessage(CefProcessMessage message, out HostAreaIdResponseMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            var hostAreaId = message.Arguments.GetString(index: 0);

            value = Create(UiKey.Create(hostAreaId));
            return true;
        }
    }

    /// <summary>
    /// The message is sent to web addins when user clicks menu command.
    /// </summary>
    public sealed class MenuCommandExecutedMessage
    {
        private const string Name = "MenuCommandExecutedMessage";

        public MenuCommandExecutedMessage(string itemKey)
        {
            ItemKey = itemKey;
        }

        public string ItemKey { get; }

        public static bool TryParseMessage(CefProcessMessage message, out MenuCommandExecutedMessage value)
        {
            if (message.Name != Name)
            {
                value = null;
                return false;
            }

            // The item key is the only argument and sits in slot 0 as a string, the same slot
            // ToMessage fills.
            var itemKey = message.Arguments.GetString(index: 0);
            value = new MenuCommandExecutedMessage(itemKey);
            return true;
        }

        public CefProcessMessage ToMessage()
        {
            var message = CefProcessMessage.Create(Name);
            message.Arguments.SetString(index: 0, ItemKey);
            return message;
        }

        public override string ToString()
        {
            // Produces log text such as "MenuCommandExecutedMessage(ItemKey: k1)".
            return $"{Name}({nameof(ItemKey)}: {ItemKey})";
        }
    }
}
