/*
 * One text block of a what's-new entry.
 */
namespace BrariVan.Toolbar.DataAccess.WhatsNew
{
    public interface IWhatsNewBlock
    {
        string Text { get; }
    }
}
