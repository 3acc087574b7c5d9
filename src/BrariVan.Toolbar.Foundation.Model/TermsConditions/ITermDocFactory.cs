/*
 * Internal factory that builds an ITermDoc from term info and raw content bytes.
 */
namespace BrariVan.Toolbar.Foundation.Model.TermsConditions
{
    internal interface ITermDocFactory
    {
        ITermDoc Create(TermDocInfo termDocInfo, byte[] termsContent);
    }
}
