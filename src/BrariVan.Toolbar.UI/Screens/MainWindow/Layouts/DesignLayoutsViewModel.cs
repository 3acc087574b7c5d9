/*
 * Supplies fixed sample data for a layouts list in place of the live view model. It builds ten
 * layout items over do-nothing collaborators and exposes them through a searchable collection
 * keyed by title. The nested stubs stand in for the layout action controller and the analytic
 * wrapper. Any command an item triggers therefore runs through them and reaches no workspace or
 * analytics service. The visibility, search and no-results properties are plain auto-properties
 * with no logic behind them.
 */
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.Services.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Layouts
{
    [ManualRegistration]
    class DesignLayoutsViewModel : NotifyPropertyChanged, ILayoutsViewModel
    {
        /// <summary>
        /// Satisfies ILayoutActionsController with empty bodies, so switching, saving, renaming,
        /// sharing, deleting or reloading a sample layout changes nothing.
        /// </summary>
        class LayoutActionsControllerStub : ILayoutActionsController
        {
            public void SwitchLayout(UiKey layoutId)
            {
            }

            public void SwitchToNewLayout()
            {
            }

            public void SaveCurrentLayout()
            {
            }

            public void SaveLayoutAs(UiKey layoutId)
            {
            }

            public void RenameLayout(UiKey layoutId)
            {
            }

            public void ShareLayout(UiKey layoutId)
            {
            }

            public void DeleteLayout(UiKey layoutId)
            {
            }

            public void ReloadLayout()
            {
            }
        }
        
        /// <summary>
        /// Returns wrappers that only run the given delegate. The event provider is never invoked
        /// and the analytic type is ignored, so no event object is built and nothing is reported.
        /// </summary>
        class ActionWithAnalyticFactoryStub : IActionWithAnalyticFactory
        {
            public Action WrapActionWithAnalyticReport(Action action, Func<IAutopushEventDto> eventProvider, AnalyticType analyticType = AnalyticType.Private)
            {
                return () => action();
            }

            /// <summary>
            /// The returned function hands back the task from the wrapped function unchanged, so
            /// awaiting the wrapper awaits the original work.
            /// </summary>
            public Func<Task> WrapFuncWithAnalyticReport(Func<Task> action, Func<IAutopushEventDto> eventProvider, AnalyticType analyticType = AnalyticType.Private)
            {
                return () => action();
            }
        }

        public DesignLayoutsViewModel()
        {
            // One controller stub and one factory stub are shared by every sample item.
            var layoutActionsController = new LayoutActionsControllerStub();
            var actionWithAnalyticFactory = new ActionWithAnalyticFactoryStub();
            // Each item gets null and UiKey.Empty as its third and fourth arguments, then a title,
            // then a flag that only the first item sets to true, then two equal numbers. One title
            // is much longer than all the others.
            var layouts = new ILayoutItemViewModel[]
            {
                new LayoutItemViewModel(layoutActionsController, actionWithAnalyticFactory, null, UiKey.Empty, "Trading Home", true, 1, 1),
                new LayoutItemViewModel(layoutActionsController, actionWithAnalyticFactory, null, UiKey.Empty, "Trading Office", false, 3, 3),
                new LayoutItemViewModel(layoutActionsController, actionWithAnalyticFactory, null, UiKey.Empty, "Manager", false, 16, 16),
                new LayoutItemViewModel(layoutActionsController, actionWithAnalyticFactory, null, UiKey.Empty, "Quant", false, 2, 2),
                new LayoutItemViewModel(layoutActionsController, actionWithAnalyticFactory, null, UiKey.Empty, "Quant 1", false, 185, 185),
                new LayoutItemViewModel(layoutActionsController, actionWithAnalyticFactory, null, UiKey.Empty, "Quant 2", false, 2, 2),
                new LayoutItemViewModel(layoutActionsController, actionWithAnalyticFactory, null, UiKey.Empty, "Manager 2", false, 1, 1),
                new LayoutItemViewModel(layoutActionsController, actionWithAnalyticFactory, null, UiKey.Empty, "Trading Office very long name with a long-long history", false, 3, 3),
                new LayoutItemViewModel(layoutActionsController, actionWithAnalyticFactory, null, UiKey.Empty, "Manager 5", false, 2, 2),
                new LayoutItemViewModel(layoutActionsController, actionWithAnalyticFactory, null, UiKey.Empty, "Quant 3", false, 2, 2),
            };

            // The selector hands each item's Title to the collection as the text it works with for
            // that item.
            this.Layouts = new SearchableCollection<ILayoutItemViewModel>(l => l.Title, "", layouts);
            // Creating a layout does nothing here.
            this.CreateLayoutCommand = new DelegateCommand(() => { });
        }

        public bool IsShown { get; set; }
        
        public string SearchTerm { get; set; }
        
        public bool NoSearchResults { get; set; }

        public SearchableCollection<ILayoutItemViewModel> Layouts { get; }
        public ICommand CreateLayoutCommand { get; }
    }
}
