/*
 * Supplies fixed sample data to the My Windows screen in the designer. The constructor builds
 * eighteen running and three saved window view models and wraps each array in a
 * SearchableCollection keyed on Title, starting from the current SearchTerm. The other properties
 * are plain auto-properties that raise no change notifications, and Initialize and Dispose do
 * nothing.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.ViewModel;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyWindows.DesignTime
{
    /// <summary>
    /// Sample data for the designer only; it has no stream subscription and no search behaviour.
    /// </summary>
    public class DesignMyWindowsViewModel : NotifyPropertyChanged, IMyWindowsViewModel
    {
        /// <summary>
        /// Of the running samples, four are pinned and one is pre-selected, so both pinned and
        /// selected styling appear together.
        /// </summary>
        public DesignMyWindowsViewModel()
        {
            // Duplicate titles and a long name are meant to show wrapping, and how repeated names
            // look in the list.
            var runningWindows = new IMyWindowViewModel[]
            {
                new DesignMyWindowViewModel("Win1", isOpened:true, pinned:true),
                new DesignMyWindowViewModel("Win 2", isOpened:true, pinned:true),
                new DesignMyWindowViewModel("Window 3 with a very long name", isOpened:true, pinned:true){IsSelected = true},
                new DesignMyWindowViewModel("Window 3 with a very long name", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 4", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 5", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 6", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 7", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 8", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 6", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 7", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 8", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 6", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 7", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 8", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 4 (2)", isOpened:true, pinned:true),
                new DesignMyWindowViewModel("Win 4 (2)", isOpened:true, pinned:false),
                new DesignMyWindowViewModel("Win 4 (3)", isOpened:true, pinned:false),

            };
            // Every saved sample is created with isOpened false and only the first is pinned,
            // which sets them apart from the running list.
            var savedWindows = new IMyWindowViewModel[]
            {
                new DesignMyWindowViewModel("Win 1", isOpened:false, pinned:true),
                new DesignMyWindowViewModel("Win 2", isOpened:false, pinned:false),
                new DesignMyWindowViewModel("Win 4", isOpened:false, pinned:false),
            };

            // Set before the collections are built because they take the initial term from it.
            this.SearchTerm = "";
            // The Title selector is the key the collection searches on, so samples with equal
            // titles stay as separate entries.
            this.RunningWindows = new SearchableCollection<IMyWindowViewModel>(w => w.Title, SearchTerm, runningWindows);
            this.SavedWindows = new SearchableCollection<IMyWindowViewModel>(w => w.Title, SearchTerm, savedWindows);
        }

        /// <summary>
        /// Get-only and assigned once in the constructor, so the instance never changes after
        /// construction.
        /// </summary>
        public SearchableCollection<IMyWindowViewModel> RunningWindows { get; }

        public SearchableCollection<IMyWindowViewModel> SavedWindows { get; }

        /// <summary>
        /// Setting this does not raise PropertyChanged, because it is an auto-property rather than
        /// one routed through the base class.
        /// </summary>
        public bool IsShown { get; set; }

        public string SearchTerm { get; set; }

        /// <summary>
        /// Nothing here computes this flag, so it stays false unless a caller sets it.
        /// </summary>
        public bool NoWindows { get; set; }

        /// <summary>
        /// Like NoWindows, it is never derived from the collections and defaults to false.
        /// </summary>
        public bool NoSearchResults { get; set; }

        /// <summary>
        /// Returns an already completed task because there is nothing to load.
        /// </summary>
        public Task Initialize() => TaskHelper.CompletedTask;

        /// <summary>
        /// Left empty because this class holds no subscriptions or other resources to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
