/*
 * Message sent over the lite channel: a message type and a list of app keys.
 */
namespace BrariVan.Toolbar.Foundation.Model.Lite
{
    public class LiteMessage
    {
        public LiteMessageType MessageType { get; set; }

        public string[] AppKeys { get; set; }
    }
}
