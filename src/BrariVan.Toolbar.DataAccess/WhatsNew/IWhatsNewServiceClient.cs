/*
 * What's-new calls: search entries for app keys, fetch the ids of read entries, mark entries as
 * read, and fetch an entry's image as Base64 text.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.WhatsNew
{
    public interface IWhatsNewServiceClient
    {
        /// <summary>
        /// Every call's token defaults to one that never cancels; this call reports its outcome as
        /// a bool.
        /// </summary>
        Task<bool> MarkAsRead(Guid[] ids, CancellationToken cancellationToken = default(CancellationToken));
        Task<IWhatsNewEntry[]> SearchWhatsNew(string[] appKeys, CancellationToken cancellationToken = default(CancellationToken));
        Task<Guid[]> GetReadEntries(CancellationToken cancellationToken = default(CancellationToken));
        Task<string> GetWhatsNewImageBase64(Guid id, CancellationToken cancellationToken = default(CancellationToken));
    }
}
