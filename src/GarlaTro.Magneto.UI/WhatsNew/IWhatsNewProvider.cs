using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    /// <summary>
    /// What the windows ask about what's-new items: the list, reading, links and images.
    /// </summary>
    internal interface IWhatsNewProvider
    {
        event Action<IEnumerable<WhatsNewDto>> MarkedAsRead;

        Task<IEnumerable<WhatsNewDto>> GetWhatsNewList(UiKey windowId);

        void RaiseWhatsNewReadEvent(IEnumerable<WhatsNewDto> newlyRead, IEnumerable<WhatsNewDto> previouslyRead, bool allRead);

        Task MarkAsRead(IEnumerable<WhatsNewDto> whatsNewToMarkList);

        void OpenWhatsNewLink(WhatsNewDto whatsNewArticleToOpen);

        Task<string> LoadImage(Guid id);
    }
}
