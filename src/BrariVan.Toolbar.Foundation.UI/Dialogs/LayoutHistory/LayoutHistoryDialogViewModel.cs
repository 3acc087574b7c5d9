/*
 * Drives a dialog that lists the archived versions of one layout and restores the chosen one.
 * Initialize looks the layout up, sets the title and starts loading versions in the background,
 * turning each archived version into an item that holds its saved windows grouped by application
 * and a validity flag from the mappings validator. The items are shown through a filtered
 * collection view that can hide invalid versions, and each item's SelectMe event keeps the
 * selection to a single item. RestoreCommand asks the layout controller to restore the selected
 * version and then closes the dialog with a true result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.LayoutService.History;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection;
using BrariVan.Controls;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutHistory
{
    internal class LayoutHistoryDialogViewModel : DialogViewModelBase, ILayoutHistoryDialogViewModel
    {
        private static readonly global::Common.Logging.ILog Log =
            global::Common.Logging.LogManager.GetLogger<LayoutHistoryDialogViewModel>();

        private readonly ILayoutArchiveReader _layoutArchiveReader;
        private readonly ILayoutController _layoutController;
        private readonly ILayoutProvider _layoutProvider;
        private readonly ILayoutAppsListViewModelFactory _layoutAppsListViewModelFactory;
        private readonly IMappingsValidator _mappingsValidator;

        private UiKey _layoutId;
        private ListCollectionView<ILayoutVersionItemViewModel> _versions;
        private bool _isLoading;
        private string _title;
        private bool _hideBrokenVersions;
        private bool _isRestoring;

        public System.Collections.Generic.IEnumerable<ILayoutVersionItemViewModel> Versions => VersionsInternal;

        private ListCollectionView<ILayoutVersionItemViewModel> VersionsInternal
        {
            get { return _versions; }
            set
            {
                // The equality guard stops reassigning the same view from raising change
                // notifications.
                if (Equals(value, _versions)) return;

                _versions = value;
                OnPropertyChanged(nameof(Versions));
                // HasNoVersions is computed from Versions, so it has to be re-raised whenever the
                // collection is replaced.
                OnPropertyChanged(nameof(HasNoVersions));
            }
        }

        public ICommand CancelCommand { get; }
        public ICommand RestoreCommand { get; }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            private set
            {
                if (value == _isLoading)
                    return;

                _isLoading = value;

                OnPropertyChanged(nameof(IsLoading));
                // HasNoVersions also depends on IsLoading, so the empty-state flag updates when
                // loading starts or ends.
                OnPropertyChanged(nameof(HasNoVersions));
            }
        }

        public bool IsRestoring
        {
            get { return _isRestoring; }
            set
            {
                if (value == _isRestoring) return;
                _isRestoring = value;
                OnPropertyChanged(nameof(IsRestoring));
            }
        }

        /// <summary>
        /// True only when loading has finished and Versions exists but is empty; while Versions is
        /// still null, `!Versions?.Any()` is null and `null == true` is false, so a failed or
        /// never-started load does not show the empty state.
        /// </summary>
        public bool HasNoVersions => !IsLoading && !Versions?.Any() == true;

        public override string Title => _title;

        public override WindowButtons WindowButtons => WindowButtons.Minimize | WindowButtons.Close;

        public bool HideBrokenVersions
        {
            get
            {
                return _hideBrokenVersions;
            }
            set
            {
                if (value == _hideBrokenVersions)
                    return;
                _hideBrokenVersions = value;

                // Refresh re-runs the filter so a toggle takes effect at once; if the versions
                // have not loaded yet, the filter picks up the value when they do.
                OnPropertyChanged(nameof(HideBrokenVersions));
                // Refresh re-runs the filter so a toggle takes effect at once; if the versions have
                // not loaded yet, the filter picks up the value when they do.
                VersionsInternal?.Refresh();
            }
        }

        public LayoutHistoryDialogViewModel(
            ILayoutArchiveReader layoutArchiveReader,
            ILayoutController layoutController,
            ILayoutProvider layoutProvider,
            ILayoutAppsListViewModelFactory layoutAppsListViewModelFactory,
            IMappingsValidator mappingsValidator)
        {
            _layoutArchiveReader = layoutArchiveReader;
            _layoutController = layoutController;
            _layoutProvider = layoutProvider;
            _layoutAppsListViewModelFactory = layoutAppsListViewModelFactory;
            _mappingsValidator = mappingsValidator;

            // Restore runs asynchronously through an awaitable command, while cancel only closes
            // the dialog and stays synchronous.
            RestoreCommand = new AwaitableActionCommand(RestoreAsync);
            CancelCommand = new ActionCommand(Cancel);
        }

        /// <summary>
        /// Must be called before the dialog is shown. If the provider has no such layout, the id is
        /// still stored, but no title is set and nothing loads, so Versions stays null.
        /// </summary>
        public void Initialize(UiKey layoutId)
        {
            _layoutId = layoutId;
            var layout = _layoutProvider.GetLayout(layoutId);
            if (layout == null)
            {
                Log.Warn($"Layout '{layoutId}' not found in provider; cannot load history");
                return;
            }

            SetTitle($"Version History '{layout.Name}'");

            // The load is not awaited, so Initialize returns at once; any load exception is logged
            // and then dropped.
            TaskHelper.IgnoreAwait(TaskHelper.LogAndIgnoreExceptions(
                LoadVersionsAsync(), Log,
                $"Error loading layout history for layout '{layoutId}'"));
        }

        private void SetTitle(string title)
        {
            _title = title;
            OnPropertyChanged(nameof(Title));
        }

        private async Task LoadVersionsAsync()
        {
            // IsLoading is set before the await so the empty state stays hidden during the load,
            // and the finally block clears it even when the load fails.
            IsLoading = true;
            try
            {
                var versions = await _layoutArchiveReader.GetVersions(_layoutId);

                var viewModels = versions
                    .Select(versionDto =>
                            {
                                // Only windows that have a saved window id listed in the layout's
                                // WindowKeys go into the app groups. For example, with three
                                // windows, one missing its saved data and one whose id is not
                                // among the keys, only one window is shown.
                                var savedWindows = versionDto.Layout.Windows
                                    .Where(w => w?.Saved?.Dto?.WindowId != null)
                                    .Where(w => versionDto.Layout.WindowKeys.Contains(w.Saved.Dto.WindowId))
                                    .Select(w => w.Saved);
                                // Validity checks every window, including ones left out of the
                                // groups above, so a version can be marked broken by a window that
                                // is not shown; a version with no windows counts as valid.
                                var isValid = versionDto.Layout.Windows.All(storableWindow =>
                                                                                _mappingsValidator
                                                                                    .Validate(storableWindow).IsValid);
                                var errorText = isValid
                                                    ? null
                                                    : "Some views or areas in this layout cannot be matched to applications.";
                                var viewModel = new LayoutVersionItemViewModel(
                                    versionDto,
                                    _layoutAppsListViewModelFactory.CreateListOfAppGroups(savedWindows),
                                    isValid,
                                    errorText);
                                // Subscribing here lets the dialog clear every other item's
                                // selection when one item asks to be selected.
                                viewModel.SelectMe += VersionVmOnSelectMe;
                                return viewModel;
                            })
                    .ToList();

                // The filter reads HideBrokenVersions each time it runs. The cast holds because
                // every item is built above as a LayoutVersionItemViewModel.
                VersionsInternal = new ListCollectionView<ILayoutVersionItemViewModel>(viewModels)
                                   {
                                       Filter = (v =>
                                           !HideBrokenVersions
                                           || ((LayoutVersionItemViewModel)v).IsValid)
                                   };
            }
            catch (Exception e)
            {
                // On failure VersionsInternal keeps its previous value, which is null on the first
                // load.
                Log.Warn($"Failed to load layout history for layout '{_layoutId}'", e);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void VersionVmOnSelectMe(ILayoutItemViewModel sender)
        {
            // Clears each item first and then marks the sender, so at most one item ends up
            // selected.
            foreach (var v in Versions)
            {
                v.IsSelected = false;
            }

            sender.IsSelected = true;

        }

        private async Task RestoreAsync()
        {
            try
            {
                var version = Versions.FirstOrDefault(v => v.IsSelected);
                // With nothing selected the method returns without restoring and without closing
                // the dialog.
                if (version == null)
                    return;
                IsRestoring = true;
                await _layoutController.RestoreLayoutFromArchive(_layoutId, version.LayoutVersion);
                // The dialog closes only after the restore completes; if the restore throws, the
                // error is logged and the dialog stays open with IsRestoring reset.
                Close(true);
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to restore layout '{_layoutId}'", e);
            }
            finally
            {
                IsRestoring = false;
            }
        }

        private void Cancel()
        {
            // A false result separates cancelling from a successful restore for anyone watching
            // the close notification.
            Close(false);
        }
    }
}
