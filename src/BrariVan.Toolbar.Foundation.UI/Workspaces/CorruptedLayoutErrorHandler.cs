using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage.Deserialization;
using BrariVan.Toolbar.Foundation.Model.LayoutService;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    /// <summary>
    /// Tells the user which views of the layout were found corrupted.
    /// </summary>
    internal sealed class CorruptedLayoutErrorHandler : IToolbarApplicationService
    {
        private readonly ICorruptedLayoutDetectedEvent _corruptedLayoutDetectedEvent;
        private readonly IUserMessageService _userMessageService;

        public CorruptedLayoutErrorHandler(ICorruptedLayoutDetectedEvent corruptedLayoutDetectedEvent, IUserMessageService userMessageService)
        {
            _corruptedLayoutDetectedEvent = corruptedLayoutDetectedEvent;
            _userMessageService = userMessageService;
        }

        public Task Initialize()
        {
            _corruptedLayoutDetectedEvent.OnCorruptedLayout += OnCorruptedLayout;
            _corruptedLayoutDetectedEvent.OnCorruptedLayout_CausedByRead += (first, second) => OnCorruptedLayout(second);
            return Task.FromResult(0);
        }

        private void OnCorruptedLayout(StorableWindowsParsingResult result)
        {
            var corruptedViews = result.Entries.Values
                .Where(entry => entry.Problem != LayoutProblem.None)
                .Select(entry => entry.WindowId)
                .ToArray();
            if (corruptedViews.Length == 0)
                return;
            // The message puts the list between line breaks, so the views go in as one string.
            _userMessageService.ShowAndForget(UserMessageType.CorruptedLayoutDetected, string.Join("<LineBreak/>", corruptedViews));
        }
    }
}
