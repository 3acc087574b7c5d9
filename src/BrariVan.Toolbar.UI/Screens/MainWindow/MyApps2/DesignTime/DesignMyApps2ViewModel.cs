/*
 * Builds a fixed set of sample app icons in place of the live apps view model. It creates three
 * categories: a favorites one whose icon is looked up among the application's resources, a custom
 * one and a catch-all one. Each category gets its own array of sample icons. All icons are merged
 * into one observable collection whose default collection view is sorted and grouped by category,
 * so a bound view shows one group per category. The commands are no-ops, Initialize does nothing,
 * and Initialized is already true once the constructor returns.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.MyApps;
using BrariVan.Toolbar.Foundation.UI.MyApps.App;


namespace BrariVan.Toolbar.UI.Screens.MainWindow.MyApps2.DesignTime
{
    public class DesignMyApps2ViewModel : NotifyPropertyChanged, IMyApps2ViewModel
    {
        public DesignMyApps2ViewModel()
        {
            OpenSupportContactsCommand = new ActionCommand(() => { });
            DropCommand = new ActionCommand(() => { });
            LoadedCommand = new ActionCommand(() => { });
            
            // The single window menu entry is given only to "tApp 2" below; every other sample
            // icon passes null for that argument.
            IWindowMenuEntry[] windowMenuEntriesExample = 
            {
               new WindowMenuEntry(BrariVan.Shell.Contracts.Modularity.UiKey.Empty, "App View 1", false),
            };


            var currentCategory = "FAVORITE APPS";
            // TryFindResource returns null when no resource has that key, and the as cast gives
            // null when the resource is not an ImageSource. In either case the category is built
            // without an icon rather than failing.
            var currentFavoriteCategory = new AppCategory(currentCategory, 1,
                Application.Current.TryFindResource(@"StarActiveSubtle") as ImageSource);
            // Names range from short to very long and one item carries a description; each of the
            // two boolean arguments is true on only a few items.
            IAppIconViewModel[] currentFavorites =
            {
                new DesignAppIconViewModel("fApp1", false, "", false, currentFavoriteCategory, null),
                new DesignAppIconViewModel("fApp 2", false, "Quickly browse & search for research from Contoso Capital", false, currentFavoriteCategory, null),
                new DesignAppIconViewModel("fApplication 3 with long name", true, "", false, currentFavoriteCategory, null),
                new DesignAppIconViewModel("fApplication with a very long name",  false, "", false, currentFavoriteCategory, null),
                new DesignAppIconViewModel("fApp4", false, "", false, currentFavoriteCategory, null),
                new DesignAppIconViewModel("fApp11", false, "", true, currentFavoriteCategory, null),
                new DesignAppIconViewModel("fApp14", false, "", true, currentFavoriteCategory, null),
                new DesignAppIconViewModel("fApp15", false, "", false, currentFavoriteCategory, null),
                new DesignAppIconViewModel("fApp17", false, "", true, currentFavoriteCategory, null),
                new DesignAppIconViewModel("fApp18", false, "", false, currentFavoriteCategory, null),
            };
            
            var currentCustomCategory = "Test Category";
            var currentCustom = new AppCategory(currentCustomCategory, 0, null);
            // The first and last entries share the name "tApp4", so two separate icons with the
            // same name land in the same group.
            IAppIconViewModel[] currentCustoms =
            {
                new DesignAppIconViewModel("tApp4", false, "", false, currentCustom, null),
                new DesignAppIconViewModel("tApp 2", false, "Quickly browse & search for research from Contoso Capital", false, currentCustom, windowMenuEntriesExample),
                new DesignAppIconViewModel("tApp6", false, "", false, currentCustom, null),
                new DesignAppIconViewModel("tApplication 3 with long name", true, "", false, currentCustom, null),
                new DesignAppIconViewModel("tApplication with a very long name",  false, "", false, currentCustom, null),
                new DesignAppIconViewModel("tApp4", false, "", false, currentCustom, null)
            };

            
            var currentAllCategory = "All Other Apps";
            var currentAll = new AppCategory(currentAllCategory, -1, null);
            IAppIconViewModel[] currentAlls =
            {
                new DesignAppIconViewModel("oApp 2", false, "Quickly browse & search for research from Contoso Capital", false, currentAll, null),
                new DesignAppIconViewModel("oApp3", false, "", false, currentAll, null),
                new DesignAppIconViewModel("oApplication with a very long name",  false, "", false, currentAll, null),
                new DesignAppIconViewModel("oApp2", false, "", false, currentAll, null),
            };


            var customSearchable = new SearchableCollection<IAppIconViewModel>(i => i.SearchText, "", currentCustoms);
            var allSearchable = new SearchableCollection<IAppIconViewModel>(i => i.SearchText, "", currentAlls);
            var favoriteSearchable = new SearchableCollection<IAppIconViewModel>(i => i.SearchText, "", currentFavorites);

            // Favorites, customs and the others are concatenated in that order, but the sort
            // descriptions below, not this insertion order, decide the displayed order.
            var items = new ObservableCollection<IAppIconViewModel>(currentFavorites.Concat(currentCustoms).Concat(currentAlls));

            // GetDefaultView returns the view WPF shares for this collection, so every binding to
            // the same collection sees the sorting and grouping added here.
            AppsView = CollectionViewSource.GetDefaultView(items);
            // Sorting by Category first keeps each category's icons together, and DisplayName then
            // orders the icons within a category.
            AppsView.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
            AppsView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
            // Grouping uses the same Category property as the first sort key, so the groups follow
            // the sort order of their categories.
            AppsView.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            this.SearchTerm = null;
            // Initialized is a get-only auto-property, so only the constructor can set it; it is
            // true from construction onward.
            Initialized = true;
        }

        public bool IsShown { get; set; }
        public string SearchTerm { get; set; }

        public IEnumerable<IToolbarApp> AllApps { get; }
        public IEnumerable<IAppIconViewModel> AppIconViewModels { get; }
        public ICommand OpenSupportContactsCommand { get; }
        public ICommand DropCommand { get; }
        public ICommand LoadedCommand { get; }
        public ICollectionView AppsView { get; }
        public IEnumerable<IToolbarApp> MyApps { get; }
        public bool Initialized { get; }
        /// <summary>
        /// Does nothing, because all sample data is already built in the constructor.
        /// </summary>
        public void Initialize()
        {
        }
    }
}
