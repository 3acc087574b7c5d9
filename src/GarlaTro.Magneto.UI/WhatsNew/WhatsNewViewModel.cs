using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.UI.Flyout;
using GarlaTro.UI.Contracts.Flyout;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    /// <summary>
    /// The what's new items of one Magneto window: loads the window's list from the provider (again
    /// whenever items are marked read anywhere, or tabs move in or out), counts the unread ones for
    /// the window's button and pages through them in the what's new window or flyout. Closing marks
    /// the items shown unread as read and reports what was read.
    /// </summary>
    internal sealed class WhatsNewViewModel : NotificationModel, IWhatsNewFlyoutVm, IFlyoutContentWithActions, IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger<WhatsNewViewModel>();

        private readonly IWhatsNewProvider _whatsNewProvider;
        private readonly IWhatsNewImageCache _imageCache;
        private readonly UiKey _windowId;
        private readonly TaskScheduler _backgroundScheduler;
        private readonly TaskFactory _uiTaskFactory;
        private WhatsNewPagerViewModel _pager;
        private int _unreadCount;
        private bool _isEnabled = true;

        public WhatsNewViewModel(IWhatsNewProvider whatsNewProvider, IWhatsNewImageCache imageCache, UiKey windowId,
                                 TaskScheduler backgroundScheduler, TaskFactory uiTaskFactory)
        {
            Guard.ArgumentIsNotNull(whatsNewProvider, nameof(whatsNewProvider));
            _whatsNewProvider = whatsNewProvider;
            _imageCache = imageCache;
            _windowId = windowId;
            _backgroundScheduler = backgroundScheduler;
            _uiTaskFactory = uiTaskFactory;

            OpenLearnMoreLink = new FlyoutGenericContentAction(WhatsNewFlyoutResult.OpenLearnMoreLink.Key, "Learn more",
                                                               new DelegateCommand(OpenCurrentLink));
            Next = new FlyoutGenericContentAction(WhatsNewFlyoutResult.Next.Key, "Next", new DelegateCommand(() => Pager?.Next.Execute(null)), true);
            Back = new FlyoutGenericContentAction(WhatsNewFlyoutResult.Back.Key, "Back", new DelegateCommand(() => Pager?.Back.Execute(null)));
            Close = new FlyoutGenericContentAction(FlyoutResult.Close.Key, "Close", new DelegateCommand(CloseContent));

            _whatsNewProvider.MarkedAsRead += OnMarkedAsRead;
            Load();
        }

        public event Action<FlyoutResult> FlyoutContentComplete;

        public string FlyoutTitle => "What's New";

        public IFlyoutGenericContentAction OpenLearnMoreLink { get; }

        public IFlyoutGenericContentAction Next { get; }

        public IFlyoutGenericContentAction Back { get; }

        public IFlyoutGenericContentAction Close { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => UpdateProperty(() => IsEnabled, ref _isEnabled, value);
        }

        public int UnreadCount
        {
            get => _unreadCount;
            private set => UpdateProperty(() => UnreadCount, ref _unreadCount, value);
        }

        public WhatsNewPagerViewModel Pager
        {
            get => _pager;
            private set => UpdateProperty(() => Pager, ref _pager, value);
        }

        /// <summary>
        /// Asks the provider for this window's list; the pager and unread count follow on the UI
        /// thread. A failed request is logged and leaves the previous list.
        /// </summary>
        public void Load()
        {
            _whatsNewProvider.GetWhatsNewList(_windowId).ContinueWith(listTask =>
            {
                if (listTask.IsFaulted)
                {
                    Logger.Warn($"Failed to get the what's new list for window {_windowId}", listTask.Exception);
                    return;
                }
                var items = (listTask.Result ?? Enumerable.Empty<WhatsNewDto>()).ToArray();
                _uiTaskFactory.StartNew(() => SetList(items));
            }, _backgroundScheduler);
        }

        /// <summary>
        /// The images of the items are loaded when the window opens, one after another through the
        /// cache.
        /// </summary>
        public void StartLoadingImages()
        {
            foreach (var item in Pager?.List ?? Enumerable.Empty<WhatsNewModel>())
            {
                item.LoadImage();
            }
        }

        public void SetHandle(IntPtr handle)
        {
        }

        public void Dispose()
        {
            _whatsNewProvider.MarkedAsRead -= OnMarkedAsRead;
        }

        internal void SetList(IEnumerable<WhatsNewDto> items)
        {
            var list = items.ToArray();
            Pager = new WhatsNewPagerViewModel(list.Select(dto => new WhatsNewModel(_imageCache, _uiTaskFactory, dto)));
            UnreadCount = list.Count(dto => !dto.HasRead);
        }

        /// <summary>
        /// Marks the items shown while unread as read, reports them with the already read items
        /// shown (all read when the last page was reached), and completes the content.
        /// </summary>
        private void CloseContent()
        {
            var pager = Pager;
            if (pager != null && pager.Total > 0)
            {
                var newlyRead = pager.ReadWhatsNewItems.Select(item => item.Dto).ToArray();
                var previouslyRead = pager.List.Take(pager.CurrentNumber).Select(item => item.Dto).Where(dto => dto.HasRead).ToArray();
                _whatsNewProvider.RaiseWhatsNewReadEvent(newlyRead, previouslyRead, pager.CurrentNumber == pager.Total);
                if (newlyRead.Length > 0)
                {
                    _whatsNewProvider.MarkAsRead(newlyRead);
                }
            }
            FlyoutContentComplete?.Invoke(FlyoutResult.Close);
        }

        private void OpenCurrentLink()
        {
            var current = Pager?.Current;
            if (current != null && !string.IsNullOrEmpty(current.Dto.Link))
            {
                _whatsNewProvider.OpenWhatsNewLink(current.Dto);
            }
        }

        private void OnMarkedAsRead(IEnumerable<WhatsNewDto> markedAsRead)
        {
            Load();
        }
    }
}
