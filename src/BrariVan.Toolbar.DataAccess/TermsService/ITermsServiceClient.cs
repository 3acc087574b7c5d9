/*
 * Service calls to list the terms awaiting acceptance, download one by version id, and accept or
 * reject it.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.TermsService
{
    public interface ITermsServiceClient
    {
        Task<ITermInfo[]> GetAllTermsToAccept();
        Task<Term> DownloadTermsToAccept(int termVersionId);
        Task AcceptTermAsync(int termVersionId);

        Task RejectTermAsync(int termVersionId);
    }
}
