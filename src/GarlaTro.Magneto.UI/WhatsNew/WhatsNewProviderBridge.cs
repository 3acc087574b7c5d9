/*
 * Turns calls from the view-model side into events for the service side. Each request wraps its
 * data in an args object, raises the matching event and returns that object's task, which finishes
 * only when a subscriber completes it. It also reports feature usage for read items and opened
 * articles. After a mark-as-read request ends, it announces the marked items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    // Bridge between the view model layer and the service layer
    internal sealed class WhatsNewProviderBridge : IWhatsNewProvider, IWhatsNewConsumer, IFeatureUsageEventProvider
    {
        private readonly TaskScheduler _backgroundTaskScheduler;
        private static readonly ILog Logger = LogManager.GetLogger<WhatsNewProviderBridge>();

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check and works
        /// with no subscribers.
        /// </summary>
        public event Action<GetListArgs> ListRequest = args => { };
        public event Action<MarkAsReadArgs> MarkAsReadRequest = agrs => { };
        public event Action<IEnumerable<WhatsNewDto>> MarkedAsRead = wn => { };
        public event Action<string> OpenWhatsNewArticleRequest = s => { };
        public event Action<LoadImageArgs> ImageRequest = args => { };
        public event Action<FeatureUsageEventDto> FeatureUsageRaiseRequest = args => { };
        public event Action<IEnumerable<FeatureUsageEventDto>> FeatureUsageRaiseRequests = args => { };

        public WhatsNewProviderBridge(TaskScheduler backgroundTaskScheduler)
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        public Task<IEnumerable<WhatsNewDto>> GetWhatsNewList(UiKey windowId)
        {
            Logger.InfoFormat("Getting what's new list for: {0}", windowId);
            var args = new GetListArgs(windowId);
            // A handler must call CompleteOperation on args, or the returned task never finishes.
            ListRequest(args);
            return args.Operation;
        }

        public void RaiseWhatsNewReadEvent(
            IEnumerable<WhatsNewDto> newlyRead, 
            IEnumerable<WhatsNewDto> previouslyRead, 
            bool allRead)
        {
            // Example: with allRead true, two newly read items and one earlier read item give
            // three "Read to End" events, tagged "New Read", "New Read" and "Was Read", sent as
            // one batch.
            var action = allRead ? "Read to End" : "Mark as Read";
            FeatureUsageRaiseRequests(
                newlyRead.Select(dto => new FeatureUsageEventDto(0, action, "What's New Flyout", "New Read", dto.Id.ToString(), dto.AppKey ))
                    .Concat(previouslyRead.Select(dto => new FeatureUsageEventDto(0, action, "What's New Flyout", "Was Read", dto.Id.ToString(), dto.AppKey )))
            );
        }

        public Task MarkAsRead(IEnumerable<WhatsNewDto> whatsNewToMarkList)
        {
            // Copying to an array means the log, the request and the MarkedAsRead event all see
            // the same items, even if the input is a lazy or changing sequence.
            var markAsReadSnapshot = whatsNewToMarkList.ToArray();
            Logger.InfoFormat("Marking what's new ids: [{0}], length: {1} as read", string.Join(", ", markAsReadSnapshot.Select(x => x.Id)), markAsReadSnapshot.Length);
            var args = new MarkAsReadArgs(markAsReadSnapshot);
            MarkAsReadRequest(args);
            // MarkedAsRead is raised on the background scheduler after the request task ends,
            // whatever its outcome, since ContinueWith is used without options.
            args.Operation.ContinueWith(markAsReadTask =>
            {
                MarkedAsRead(markAsReadSnapshot);
            }, _backgroundTaskScheduler);
            return args.Operation;
        }

        public void OpenWhatsNewLink(WhatsNewDto whatsNewArticleToOpen)
        {
            // The usage event is raised before the request to open the article.
            FeatureUsageRaiseRequest(
                new FeatureUsageEventDto(0, "Open Article", "Learn More Link", whatsNewArticleToOpen.Link, whatsNewArticleToOpen.Id.ToString(), whatsNewArticleToOpen.AppKey ));
            OpenWhatsNewArticleRequest(whatsNewArticleToOpen.Link);
        }

        public Task<string> LoadImage(Guid id)
        {
            Logger.InfoFormat("Getting what's new image for: '{0}'", id);
            var args = new LoadImageArgs(id);
            ImageRequest(args);
            return args.Operation;
        }
    }
}
