/*
 * What's-new content made of an array of text blocks.
 */
namespace BrariVan.Toolbar.DataAccess.WhatsNew
{
    public interface IWhatsNewContent
    {
        IWhatsNewBlock[] Blocks { get; }
    }
}
