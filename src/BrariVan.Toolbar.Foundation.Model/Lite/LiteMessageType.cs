/*
 * Kinds of lite message, with explicit values starting at 1.
 */
namespace BrariVan.Toolbar.Foundation.Model.Lite
{
    public enum LiteMessageType
    {
        Restart = 1,
        Apps = 2,
        ExpireSession = 3,
    }
}
