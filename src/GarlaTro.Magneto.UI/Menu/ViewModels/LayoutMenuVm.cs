/*
 * Builds the workspace menu tree for a WPF toolbar from a LayoutMenuDto snapshot and exposes it
 * through the bindable Menu and Visible properties. Each call to ProcessWorkspaceMenu rebuilds the
 * whole list of view models in one pass: a views submenu, view options, a layout submenu, layout
 * options, sharing entries and a shutdown entry, with each separator linked to the item after it.
 * Every command closes over the snapshot and its ids and forwards to ILayoutService, while
 * canExecute checks read the descriptor and the service when they are evaluated. Window rows and
 * layout rows run service calls off the calling thread, and captured flags block activation while
 * a delete or favorite toggle is still running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Menuitem;
using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;

namespace GarlaTro.Magneto.UI.Menu.ViewModels
{
	internal sealed class LayoutMenuVm : NotificationModel, ILayoutMenuVm
	{
		/// <summary>
		/// Character limits for the active view name in the Save View and Delete View titles. "Save
		/// View" is two characters shorter than "Delete View", so with these limits both truncated
		/// titles come out the same length.
		/// </summary>
		private const int SaveWindowTitleMaxLength = 19;

		private const int DeleteWindowTitleMaxLength = 17;

		/// <summary>
		/// Fixed keys, each passed to BuildCommandItem as the key of one fixed command item.
		/// </summary>
		private static readonly UiKey NewLayoutKey =
			UiKey.Create(Guid.Parse("{B0B54EFA-223F-46B9-A974-F07BDA24F462}"));

		private static readonly UiKey SaveLayoutKey =
			UiKey.Create(Guid.Parse("{66D5D3F9-CB63-4F35-A8B6-7C6A7003ACA5}"));

		private static readonly UiKey RenameLayoutKey =
			UiKey.Create(Guid.Parse("{3984EDC5-E95D-4283-AAE3-013746E49ABD}"));

		private static readonly UiKey SaveAsLayoutKey =
			UiKey.Create(Guid.Parse("{83C4F149-545D-47F9-858C-9FF92635F0D6}"));

		private static readonly UiKey ReloadLayoutKey =
			UiKey.Create(Guid.Parse("{5F883965-2452-44F5-AA7F-86C211404581}"));

		private static readonly UiKey LayoutHistoryKey =
			UiKey.Create(Guid.Parse("{A61E5B0C-6F5E-4B8B-9B0D-2C6D6E9F1B3A}"));

		private static readonly UiKey SaveCurrentWindowKey =
			UiKey.Create(Guid.Parse("{92426286-AF43-4036-B890-145D25919EC6}"));

		private static readonly UiKey DeleteCurrentWindowKey =
			UiKey.Create(Guid.Parse("{1EF6EA3D-6B5D-42BF-A16A-EC5C72F3F322}"));

		private static readonly UiKey ToggleCurrentWindowFavoriteKey =
			UiKey.Create(Guid.Parse("{72730F7F-D178-44ED-B88E-F6D6E34A6B73}"));

		/// <summary>
		/// Per-item key templates: string.Format puts a layout id, window id or choice into {0}, so
		/// every row's key differs by that value.
		/// </summary>
		private static readonly string DeleteLayoutKeyTemplate = "28BD3F08-F5AD-45CF-955D-354763E12AAC_{0}";

		private static readonly string DeleteWindowKeyTemplate = "DD4B93B7-D126-4955-A128-CD116CDB550E_{0}";

		private static readonly string FavoriteWindowButtonKeyTemplate = "2EC49087-8CCE-4A0C-932B-2C29A7C4BFF8_{0}";

		private static readonly string ActivateWindowKeyTemplate = "F8C087E7-1DC8-427C-9B3D-9CC5CAA92C04_{0}";

		private static readonly string SetLayoutOnAutobahnLaunchKeyTemplate = "F8C087E7-1DC8-427C-9B3D-9CC5CAA92C04_{0}";

		private static readonly UiKey ShutDownToolbarKey =
			UiKey.Create(Guid.Parse("{4F9874B7-3596-4757-848F-9541E3C28B58}"));

		private static readonly UiKey ShareLayoutKey =
			UiKey.Create(Guid.Parse("{97BF2AD0-F665-42E9-8500-503736F9F1D7}"));

		private static readonly UiKey ShareCurrentTabKey =
			UiKey.Create(Guid.Parse("{E8C1C753-26D3-4B3D-B17C-99F4A48236EC}"));

		private static readonly UiKey CloseAllViewsKey =
			UiKey.Create(Guid.Parse("{505D3D9B-F2B9-4455-8EA2-352CC3DF609C}"));

		private static readonly UiKey ToggleAlwaysOnTopKey =
			UiKey.Create(Guid.Parse("{79F462ED-08F5-447A-A567-423B7211997F}"));

		/// <summary>
		/// Shared images are frozen once at type initialization by GetBitmapImageFromResource.
		/// EmptyImage fills the icon slot of items that have no icon of their own, and CheckIcon
		/// marks a selected option.
		/// </summary>
		private static readonly BitmapImage EmptyImage =
			GetBitmapImageFromResource(new Uri("pack://application:,,,/BrariVan;component/Themes/Images/Unloaded.png"));

		private static readonly BitmapImage TrashIcon =
			GetBitmapImageFromResource(new Uri("pack://application:,,,/BrariVan;component/Themes/Images/icon_Trash_night.png"));

		private static readonly BitmapImage ShutdownIcon =
			GetBitmapImageFromResource(new Uri("pack://application:,,,/BrariVan;component/Themes/Images/icon_shutdown_night.png"));

		private static readonly BitmapImage UploadIcon =
			GetBitmapImageFromResource(new Uri("pack://application:,,,/BrariVan;component/Themes/Images/icon_upload_night.png"));

		private static readonly BitmapImage CheckIcon =
			GetBitmapImageFromResource(new Uri("pack://application:,,,/BrariVan;component/Themes/Images/icon_Checkmark_night.png"));

		private static readonly BitmapImage SmallCheckIcon =
			GetBitmapImageFromResource(new Uri("pack://application:,,,/BrariVan;component/Themes/Images/icon_checkmark_small_night.png"));

		private static readonly BitmapImage StarIconActive =
			GetBitmapImageFromResource(new Uri("pack://application:,,,/BrariVan;component/Themes/Images/icon_star_active.png"));

		private static readonly BitmapImage StarIconInactive =
			GetBitmapImageFromResource(new Uri("pack://application:,,,/BrariVan;component/Themes/Images/icon_star_inactive.png"));

		private static readonly BitmapImage MultiappLoaded =
			GetBitmapImageFromResource(new Uri("pack://application:,,,/BrariVan;component/Themes/Images/icon_multiapp_loaded.png"));

		private static readonly BitmapImage MultiappUnloaded =
			GetBitmapImageFromResource(new Uri("pack://application:,,,/BrariVan;component/Themes/Images/icon_multiapp_unloaded.png"));

		private static readonly BitmapImage LayoutIcon =
			GetBitmapImageFromResource(new Uri("pack://application:,,,/BrariVan;component/Themes/Images/icon_layout-night.png"));

		/// <summary>
		/// Titles for the launch-layout choices. BuildLayoutChoiceMenuItems indexes this for every
		/// LayoutChoice value, so a value missing here throws KeyNotFoundException when the menu is
		/// built.
		/// </summary>
		private static readonly Dictionary<LayoutChoice, string> LayoutChoiceMenuItemTitles =
			new Dictionary<LayoutChoice, string>()
			{
				{ LayoutChoice.Saved, "Saved Layout"},
				{ LayoutChoice.Recent, "Recent Session"},
				{ LayoutChoice.None, "Ask me on every launch"}
			};

		private readonly ILayoutService _layoutService;

		private readonly ILayoutMenuDescriptor _layoutMenuDescriptor;

		/// <summary>
		/// Scheduler for the continuations that reset blocking flags after service tasks finish.
		/// </summary>
		private readonly TaskScheduler _backgroundTaskScheduler;

		/// <summary>
		/// Its Scheduler is handed to every item view model, and it also runs the favorite-toggle
		/// continuation that updates view model state.
		/// </summary>
		private readonly TaskFactory _uiTaskFactory;

		private bool _visible;

		private IEnumerable<IMagnetoMenuItemViewModel> _menu;

		/// <summary>
		/// This field is static, so all instances share one choice. Each constructor overwrites it
		/// with its descriptor's InitialLayoutChoice, and a click in the launch submenu changes it
		/// for every instance.
		/// </summary>
		private static LayoutChoice _currentLayoutChoice;

		/// <summary>
		/// Set only through the Menu setter, never directly.
		/// </summary>
		public bool Visible
		{
			get
			{
				return _visible;
			}
			private set
			{
				UpdateProperty(() => Visible, ref _visible, value, null, null);
			}
		}

		/// <summary>
		/// Holds the snapshot last passed to ProcessWorkspaceMenu and is assigned after Menu, so it
		/// matches the list that was built. It is null after a null snapshot.
		/// </summary>
		public LayoutMenuDto WorkspaceMenuState { get; private set; }

		public IEnumerable<IMagnetoMenuItemViewModel> Menu
		{
			get
			{
				return _menu;
			}
			private set
			{
				UpdateProperty(() => Menu, ref _menu, value, null, null);
				// Visible follows Menu: it is false for null or empty and true once any item
				// exists.
				Visible = Menu != null && Menu.Any();
			}
		}

		/// <summary>
		/// Throws ArgumentNullException for any null dependency before storing anything.
		/// </summary>
		public LayoutMenuVm(ILayoutService layoutService, ILayoutMenuDescriptor layoutMenuDescriptor, TaskScheduler backgroundTaskScheduler, TaskFactory uiTaskFactory)
		{
			if (layoutService == null)
			{
				throw new ArgumentNullException("layoutService");
			}
			if (layoutMenuDescriptor == null)
			{
				throw new ArgumentNullException("layoutMenuDescriptor");
			}
			if (backgroundTaskScheduler == null)
			{
				throw new ArgumentNullException("backgroundTaskScheduler");
			}
			if (uiTaskFactory == null)
			{
				throw new ArgumentNullException("uiTaskFactory");
			}
			_layoutService = layoutService;
			_layoutMenuDescriptor = layoutMenuDescriptor;
			_backgroundTaskScheduler = backgroundTaskScheduler;
			_uiTaskFactory = uiTaskFactory;
			_currentLayoutChoice = layoutMenuDescriptor.InitialLayoutChoice;
			// Starts with an empty rather than null menu, so Visible is false and bindings see an
			// enumerable until the first snapshot arrives.
			Menu = Enumerable.Empty<IMagnetoMenuItemViewModel>();
		}

		/// <summary>
		/// Replaces the whole menu on every call and reuses nothing from the previous list.
		/// Commands in the old list keep pointing at the old snapshot's ids.
		/// </summary>
		public void ProcessWorkspaceMenu(LayoutMenuDto layoutMenu)
		{
			// A null snapshot clears the menu, which also hides it through the Menu setter.
			if (layoutMenu == null)
			{
				Menu = null;
				WorkspaceMenuState = layoutMenu;
				return;
			}
			// SingleOrDefault returns null when no window matches ActiveWindowId and throws if two
			// entries share that id. A null result selects the multi-app grouping and drops the
			// favorite item below.
			WindowMenuEntryDto activeWindow = layoutMenu.MyWindows.SingleOrDefault((WindowMenuEntryDto w) => w.WindowId == layoutMenu.ActiveWindowId);
			List<IMagnetoMenuItemViewModel> list = new List<IMagnetoMenuItemViewModel>();
			// "My Views" appears only when there are windows, with the window count as its
			// counter; five windows give "5".
			if (layoutMenu.MyWindows.Length != 0)
			{
				IMagnetoMenuItemViewModel[] subMenuItems = BuildWindowItems(layoutMenu.MyWindows, activeWindow).ToArray();
				IMagnetoMenuItemViewModel item = BuildSubMenuItem("My Views", subMenuItems, layoutMenu.MyWindows.Length.ToString(), null);
				list.Add(item);
			}

			IMagnetoMenuItemViewModel viewOptionHeader = BuildHeaderItem("View Options");
			// The separator above "View Options" is added only when the views submenu sits before
			// it, and NextInList links it to the header that follows.
			if (layoutMenu.MyWindows.Length != 0)
			{
				IMagnetoMenuItemViewModel separator = BuildSeparatorItem();
				list.Add(separator);
				separator.NextInList = viewOptionHeader;
			}
			list.Add(viewOptionHeader);

			// A 27-character title such as "Quarterly Revenue Dashboard" is over the limit of 19,
			// so TruncateString keeps 17 characters plus "..." and gives "Save View (Quarterly
			// Revenue...)". A null title leaves plain "Save View". Most commands in this method
			// are enabled only for a primary account while the service reports layout actions as
			// enabled.
			IMagnetoMenuItemViewModel saveView = BuildCommandItem(longrunningOperationKey: SaveCurrentWindowKey,
				title: $"Save View{TruncateString(layoutMenu.ActiveWindowTitle, SaveWindowTitleMaxLength, " ({0})")}",
				command: new DelegateCommand(
					executeMethod: (() =>
					{
						_layoutService.SaveWindow(layoutMenu.ActiveWindowId);
					}),
					canExecuteMethod: (() => (!_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled))),
				image: EmptyImage,
				tag: null,
				shortcut: null);
			list.Add(saveView);
			// The favorite toggle needs an entry to read IsPinned from, so it is skipped when no
			// window matches the active id.
			if (activeWindow != null)
			{
				IMagnetoMenuItemViewModel favoriteView = BuildFavoriteMenuItem(activeWindow);
				list.Add(favoriteView);
			}
			IMagnetoMenuItemViewModel deleteView = BuildCommandItem(longrunningOperationKey: DeleteCurrentWindowKey,
				title: $"Delete View{TruncateString(layoutMenu.ActiveWindowTitle, DeleteWindowTitleMaxLength, " ({0})")}",
				command: new DelegateCommand(
					executeMethod: (() =>
					{
						_layoutService.RemoveWindow(layoutMenu.ActiveWindowId);
					}),
					canExecuteMethod: (() =>
						(!_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled))),
				image: EmptyImage,
				tag: null,
				shortcut: null);
			list.Add(deleteView);

			// Passed as a method group, so this command uses no id from the snapshot.
			IMagnetoMenuItemViewModel closeAllViews = BuildCommandItem(longrunningOperationKey: CloseAllViewsKey,
				title: "Close all views",
				command: new DelegateCommand(
					executeMethod: _layoutService.CloseAllViews,
					canExecuteMethod: (() =>
						(!_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled))),
				image: EmptyImage,
				tag: null,
				shortcut: null);
			list.Add(closeAllViews);

			// The check icon reflects ActiveWindowIsTopmost in this snapshot only. After a toggle,
			// it changes only when ProcessWorkspaceMenu runs again.
			IMagnetoMenuItemViewModel alwaysOnTop = BuildCommandItem(longrunningOperationKey: ToggleAlwaysOnTopKey,
				title: "Always on Top",
				command: new DelegateCommand(
					executeMethod: (() =>
					{
						_layoutService.ToggleTopmost(layoutMenu.ActiveWindowId);
					}),
					canExecuteMethod: (() => (!_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled))),
				image: layoutMenu.ActiveWindowIsTopmost ? CheckIcon : EmptyImage,
				tag: null,
				shortcut: null);
			list.Add(alwaysOnTop);

			//Layout options
			IMagnetoMenuItemViewModel[] subLayoutItems = BuildLayoutsItems(layoutMenu.Layouts, layoutMenu.ActiveLayoutId,
				layoutMenu.ActiveWindowId).ToArray();
			// FirstOrDefault tolerates a missing active layout. The layout rows above are sorted
			// by name and materialized once by ToArray.
			ILayoutMenuEntryDto currentLayout = layoutMenu.Layouts.FirstOrDefault((ILayoutMenuEntryDto l) =>
				l.Id == layoutMenu.ActiveLayoutId);
			// An unknown active layout gives an empty counter on the Layout submenu and the plain
			// "Save Layout" title below.
			string currentLayoutTitle = currentLayout?.Name ?? string.Empty;
			IMagnetoMenuItemViewModel layoutSubMenuItem =
				BuildSubMenuItem("Layout", subLayoutItems, currentLayoutTitle);
			IMagnetoMenuItemViewModel layoutSeparator1 = BuildSeparatorItem();
			list.Add(layoutSeparator1);
			layoutSeparator1.NextInList = layoutSubMenuItem;
			list.Add(layoutSubMenuItem);

			IMagnetoMenuItemViewModel layoutSeparator2 = BuildSeparatorItem();
			list.Add(layoutSeparator2);
			IMagnetoMenuItemViewModel layoutOptionHeader = BuildHeaderItem("Layout Options");
			layoutSeparator2.NextInList = layoutOptionHeader;
			list.Add(layoutOptionHeader);

			// New Layout passes a null layout id to SwitchLayout, while each layout row passes its
			// own id.
			list.Add(BuildCommandItem(NewLayoutKey, "New Layout", new DelegateCommand(executeMethod: (() =>
				{
					_layoutService.SwitchLayout(null, layoutMenu.ActiveWindowId);
				}),
				canExecuteMethod: (() => (!_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled))), EmptyImage));

			string saveLayoutTitle = (currentLayout != null) ? $"Save Layout ({currentLayoutTitle})" : "Save Layout";
			list.Add(BuildCommandItem(SaveLayoutKey, saveLayoutTitle, new DelegateCommand(executeMethod: (() =>
					{
						_layoutService.SaveWorkspace();
					}),
					canExecuteMethod: (() => (!_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled))),
				EmptyImage));

			list.Add(BuildCommandItem(SaveAsLayoutKey, "Save Layout as...", new DelegateCommand(executeMethod: (() =>
					{
						_layoutService.SaveAsLayout(layoutMenu.ActiveLayoutId, layoutMenu.ActiveWindowId);
					}),
					canExecuteMethod: (() => (!_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled))),
				EmptyImage));

			list.Add(BuildCommandItem(RenameLayoutKey, "Rename Layout", new DelegateCommand(executeMethod: (() =>
					{
						_layoutService.RenameLayout(layoutMenu.ActiveLayoutId, layoutMenu.ActiveWindowId);
					}),
					canExecuteMethod: (() => (!_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled))),
				EmptyImage));

			list.Add(BuildCommandItem(ReloadLayoutKey, "Reload Current Layout", new DelegateCommand(executeMethod: (() =>
					{
						_layoutService.ResetToSavedLayout(layoutMenu.ActiveWindowId);
					}),
					canExecuteMethod: (() => (!_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled))),
				EmptyImage));

			list.Add(BuildCommandItem(LayoutHistoryKey, "Layout History", new DelegateCommand(executeMethod: (() =>
					{
						_layoutService.OpenLayoutHistory(layoutMenu.ActiveLayoutId);
					}),
					canExecuteMethod: (() => (!_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled))),
				EmptyImage));

			// Secondary accounts get no launch-layout submenu at all, rather than a disabled one.
			if (!_layoutMenuDescriptor.IsSecondaryAccount)
			{
				IMagnetoMenuItemViewModel autobahnLaunchMenuItem = BuildSubMenuItem("Layout on Autobahn Launch",
					BuildLayoutChoiceMenuItems(), null, EmptyImage);
				list.Add(autobahnLaunchMenuItem);
			}

			IMagnetoMenuItemViewModel separator3 = BuildSeparatorItem();
			list.Add(separator3);
			// Both share items check only AreLayoutActionsEnabled, so they stay enabled for
			// secondary accounts.
			IMagnetoMenuItemViewModel shareCurrentTab = BuildCommandItem(longrunningOperationKey: ShareCurrentTabKey,
				title: "Share Current Tab",
				command: new DelegateCommand(
					executeMethod: (() => _layoutService.ShareTab(layoutMenu.ActiveWindowId)),
					canExecuteMethod: (() => _layoutService.AreLayoutActionsEnabled)),
				image: EmptyImage,
				tag: null,
				shortcut: "Alt+Shift+L");
			separator3.NextInList = shareCurrentTab;
			list.Add(shareCurrentTab);

			IMagnetoMenuItemViewModel shareWorkspace = BuildCommandItem(longrunningOperationKey: ShareLayoutKey,
				title: "Share Autobahn Layout",
				command: new DelegateCommand(
					executeMethod: (() => _layoutService.ShareLayout(layoutMenu.ActiveWindowId)),
					canExecuteMethod: (() => _layoutService.AreLayoutActionsEnabled)),
				image: UploadIcon,
				tag: null,
				shortcut: "Alt+L");
			list.Add(shareWorkspace);

			IMagnetoMenuItemViewModel separator5 = BuildSeparatorItem();
			list.Add(separator5);
			// Shutdown ignores AreLayoutActionsEnabled and is blocked only for secondary accounts.
			// Its title uses the snapshot's WorkspaceName.
			IMagnetoMenuItemViewModel shutDownAutobahn = BuildCommandItem(longrunningOperationKey: ShutDownToolbarKey,
				title: $"Shut down {layoutMenu.WorkspaceName}", command: new DelegateCommand(executeMethod: (() => _layoutService.ConfirmExit(layoutMenu.ActiveWindowId)),
					canExecuteMethod: (() => !_layoutMenuDescriptor.IsSecondaryAccount)), image: ShutdownIcon);
			separator5.NextInList = shutDownAutobahn;
			list.Add(shutDownAutobahn);

			// Menu is assigned before WorkspaceMenuState, so Visible is updated when the new list
			// is published.
			Menu = list;
			WorkspaceMenuState = layoutMenu;
		}

		/// <summary>
		/// Builds the favorite item under View Options. Its title and star icon come from IsPinned
		/// at build time. Each click reads windowEntry.IsPinned and ignores the task that
		/// ToggleFavoriteState returns, so the title and icon stay as built until the next
		/// snapshot.
		/// </summary>
		private IMagnetoMenuItemViewModel BuildFavoriteMenuItem(WindowMenuEntryDto windowEntry)
		{
			string text = windowEntry.IsPinned ? "Remove View from Favorites" : "Add View to Favorites";
			BitmapImage image = windowEntry.IsPinned ? StarIconActive : StarIconInactive;
			return BuildCommandItem(
				longrunningOperationKey: ToggleCurrentWindowFavoriteKey,
				title: text,
				command: new DelegateCommand(
					executeMethod: (() =>
					{
						ToggleFavoriteState(windowEntry, windowEntry.IsPinned);
					}),
					canExecuteMethod: (() =>
						(!_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled))),
				image: image,
				tag: null,
				shortcut: null);
		}

		/// <summary>
		/// Wraps the items in a submenu view model. The counter is passed through as a string, such
		/// as a window count, and the image becomes the descriptor's Icon.
		/// </summary>
		private IMagnetoMenuItemViewModel BuildSubMenuItem(string title, IEnumerable<IMagnetoMenuItemViewModel> subMenuItems, string counter = null, object image = null)
		{
			SubMenuElementDescriptor descriptor = new SubMenuElementDescriptor();
			descriptor.Title = title;
			descriptor.Icon = image;
			return new MagnetoMenuRegionViewModel(
				new SubMenuItemModel(descriptor),
				_uiTaskFactory,
				subMenuItems,
				counter);
		}

		/// <summary>
		/// OrderBy is deferred, so each enumeration re-sorts the layouts and builds new view
		/// models; the caller calls ToArray to build them once. Layouts are sorted by Name with the
		/// default string comparer.
		/// </summary>
		private IEnumerable<IMagnetoMenuItemViewModel> BuildLayoutsItems(ILayoutMenuEntryDto[] layouts, UiKey activeLayoutId, UiKey activeWindowId)
		{
			return layouts
				.OrderBy(layout => layout.Name)
				.Select(layout => BuildLayoutMenuItem(layout, layout.Id == activeLayoutId, activeWindowId));
		}

		/// <summary>
		/// The activate and delete commands share the captured activationBlocked flag. A delete
		/// sets it, and until RemoveLayout's task completes, activating this row does nothing. The
		/// active layout's row cannot be activated and gets no Delete action.
		/// </summary>
		private MagnetoMenuLayoutViewModel BuildLayoutMenuItem(ILayoutMenuEntryDto layout, bool isActive, UiKey activeWindowId)
		{
			var activationBlocked = false;
			DelegateCommand activateCommand = new DelegateCommand(
				executeMethod: (() =>
				{
					if (!activationBlocked)
					{
						// BeginInvoke runs SwitchLayout on a thread-pool thread, so the click
						// returns without waiting for the switch.
						new Action(() =>
						{
							_layoutService.SwitchLayout(layout.Id, activeWindowId);
						}).BeginInvoke(null, null);
					}
				}),
				canExecuteMethod: (() => !_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled && !isActive));
			CommandMenuElementDescriptor commandMenuDescriptor = new CommandMenuElementDescriptor();
			commandMenuDescriptor.Title = layout.Name;
			commandMenuDescriptor.Command = activateCommand;
			commandMenuDescriptor.Icon = LayoutIcon;
			MagnetoMenuLayoutViewModel viewModel =
				new MagnetoMenuLayoutViewModel(UiKey.Create(), new CommandMenuItemModel(commandMenuDescriptor),
					_uiTaskFactory.Scheduler, layout.Id, isActive);
			if (!isActive)
			{
				var removeLayout = new DelegateCommand(executeMethod: (() =>
				{
					activationBlocked = true;
					_layoutService.RemoveLayout(layout.Id, activeWindowId).ContinueWith(
						t =>
						{
							// Wait rethrows a faulted removal inside the continuation, but the
							// finally block resets the flag either way, so the row can be
							// activated again.
							try
							{
								t.Wait();
							}
							finally
							{
								activationBlocked = false;
							}
						}, _backgroundTaskScheduler);
				}),
				canExecuteMethod: (() => !_layoutMenuDescriptor.IsSecondaryAccount && _layoutService.AreLayoutActionsEnabled));
				// The key embeds the layout id, which string.Format writes into {0} in its string
				// form.
				BaseMagnetoMenuItemAction deleteAction = new BaseMagnetoMenuItemAction(UiKey.Create(string.Format(DeleteLayoutKeyTemplate, layout.Id)),
					"Delete", removeLayout, TrashIcon);
				viewModel.MenuItemActions.Add(deleteAction);
			}
			return viewModel;
		}

		/// <summary>
		/// Picks the grouping from the active window. With no active window, or when it has no
		/// AppInfo, windows are grouped into multi-app and single-app views; otherwise they are
		/// grouped by the active window's app type.
		/// </summary>
		private IEnumerable<IMagnetoMenuItemViewModel> BuildWindowItems(IEnumerable<WindowMenuEntryDto> windows,
			WindowMenuEntryDto activeWindow)
		{
			if (activeWindow == null || activeWindow.AppInfo == null)
			{
				return BuildMultiAppSubmenu(windows);
			}
			return BuildSingleAppSubmenu(windows, activeWindow.AppInfo);
		}

		/// <summary>
		/// Keeps the input order and caps the visible rows: up to 7 single-app windows, and up to 7
		/// multi-app windows, or 14 when no single-app window exists. With 3 single-app and 20
		/// multi-app windows, 7 multi-app rows and 3 single-app rows are shown, and the other 13 go
		/// into "Other Views" with the counter "13".
		/// </summary>
		private IEnumerable<IMagnetoMenuItemViewModel> BuildMultiAppSubmenu(IEnumerable<WindowMenuEntryDto> windowsCollection)
		{
			// Reuses the array when the input already is one, so the queries below do not
			// enumerate the source again.
			WindowMenuEntryDto[] windows = windowsCollection as WindowMenuEntryDto[] ?? windowsCollection.ToArray();
			WindowMenuEntryDto[] singleAppWindows = windows.Where(w => w.AppInfo != null).Take(7).ToArray();
			bool singleAppWindowsExist = singleAppWindows.Any();
			WindowMenuEntryDto[] multiAppWindows = windows.Where(w => w.AppInfo == null)
				.Take(singleAppWindowsExist ? 7 : 14).ToArray();
			// Every window not picked above is overflow. Except and Union compare entries with the
			// element type's default equality comparer.
			WindowMenuEntryDto[] overflowWindows = windows.Except(multiAppWindows.Union(singleAppWindows)).ToArray();
			List<IMagnetoMenuItemViewModel> items = new List<IMagnetoMenuItemViewModel>();
			// The multi-app header is added even when no multi-app windows exist.
			items.Add(BuildHeaderItem("Recent Multi-App Views"));
			items.AddRange(multiAppWindows.Select(BuildMagnetoWindowMenuItem));
			if (singleAppWindowsExist)
			{
				IMagnetoMenuItemViewModel separator = BuildSeparatorItem();
				items.Add(separator);
				IMagnetoMenuItemViewModel header = BuildHeaderItem("Recent Single-App Views");
				separator.NextInList = header;
				items.Add(header);
				items.AddRange(singleAppWindows.Select(BuildMagnetoWindowMenuItem));
			}
			if (overflowWindows.Length != 0)
			{
				IEnumerable<IMagnetoMenuItemViewModel> overflows =
					overflowWindows.Select(BuildMagnetoWindowMenuItem);
				IMagnetoMenuItemViewModel item =
					BuildSubMenuItem("Other Views", overflows, overflowWindows.Length.ToString());
				items.Add(item);
			}
			return items;
		}

		/// <summary>
		/// Splits windows by whether their AppTypes contain the active app's type, with no cap on
		/// either group. Both groups sort by newest opened first, then newest unloaded, then title.
		/// A missing timestamp counts as 0, so it sorts after any positive one.
		/// </summary>
		private IEnumerable<IMagnetoMenuItemViewModel> BuildSingleAppSubmenu(IEnumerable<WindowMenuEntryDto> windowsCollection, IAppInfo appInfo)
		{
			WindowMenuEntryDto[] windows = windowsCollection as WindowMenuEntryDto[] ?? windowsCollection.ToArray();
			WindowMenuEntryDto[] appWindows = windows.Where(w => w.AppTypes.Contains(appInfo.AppType))
				.OrderByDescending(w => w.OpenedOnEpochTimestamp ?? 0).ThenByDescending(w => w.UnloadedOnEpochTimestamp ?? 0).ThenBy(w => w.Title).ToArray();
			WindowMenuEntryDto[] otherWindows = windows.Where(w => !w.AppTypes.Contains(appInfo.AppType))
				.OrderByDescending(w => w.OpenedOnEpochTimestamp ?? 0).ThenByDescending(w => w.UnloadedOnEpochTimestamp ?? 0).ThenBy(w => w.Title).ToArray();
			List<IMagnetoMenuItemViewModel> items = new List<IMagnetoMenuItemViewModel>();
			// The header uses the app's DisplayName; an app named "Charts" gives "Charts Views".
			items.Add(BuildHeaderItem($"{appInfo.DisplayName} Views"));
			items.AddRange(appWindows.Select(BuildMagnetoWindowMenuItem));
			if (otherWindows.Any())
			{
				IMagnetoMenuItemViewModel separator = BuildSeparatorItem();
				items.Add(separator);
				IMagnetoMenuItemViewModel header = BuildHeaderItem("Other Application Views");
				separator.NextInList = header;
				items.Add(header);
				items.AddRange(otherWindows.Select(BuildMagnetoWindowMenuItem));
			}
			return items;
		}

		/// <summary>
		/// Builds one row per window, with click-to-activate plus Delete and favorite buttons. All
		/// three share the captured activationBlocked flag, so while a delete or favorite request
		/// is running, clicking the row does nothing.
		/// </summary>
		private IMagnetoMenuItemViewModel BuildMagnetoWindowMenuItem(WindowMenuEntryDto windowEntry)
		{
			var activationBlocked = false;
			DelegateCommand activationCommand = new DelegateCommand(executeMethod: (() =>
			{
				if (!activationBlocked)
				{
					// Activation runs on a thread-pool thread through BeginInvoke, so the menu
					// click does not wait for it.
					new Action(() =>
					{
						_layoutService.ActivateWindow(windowEntry.WindowId);
					}).BeginInvoke(null, null);
				}
			}));

			// menuitem button to remove a window from the backing layouts
			var executeMenuButtonCommand = new Action<Func<Task>>(asyncFunc =>
			{
				// Blocks activation first, then starts the button's task off the calling thread.
				// The continuation on the background scheduler clears the flag after the task
				// ends, even if it faulted, because Wait sits inside try/finally.
				activationBlocked = true;
				new Action(() =>
				{
					asyncFunc()
						.ContinueWith(t =>
							{
								try
								{
									t.Wait();
								}
								finally
								{
									activationBlocked = false;
								}
							}, _backgroundTaskScheduler);
				}).BeginInvoke(null, null);
			});
			string title = windowEntry.Title;
			// Delete on a row checks only for a secondary account, not AreLayoutActionsEnabled,
			// unlike the Delete View item under View Options.
			DelegateCommand removeCommand = new DelegateCommand(executeMethod: (() =>
				{
					executeMenuButtonCommand.Invoke(() => _layoutService.RemoveWindow(windowEntry.WindowId));
				}),
				canExecuteMethod: (() => !_layoutMenuDescriptor.IsSecondaryAccount));
			IMagnetoMenuFavoritesToggleAction favoritesAction = BuildFavoriteAction(executeMenuButtonCommand, windowEntry);
			// Both the row key and the delete key embed the window id, so each window's items get
			// distinct keys.
			UiKey key = UiKey.Create(string.Format(ActivateWindowKeyTemplate, windowEntry.WindowId));
			IMagnetoMenuWindowViewModel menuItemModel = BuildMagnetoWindowItem(key, title, activationCommand, favoritesAction, windowEntry);
			UiKey deleteViewKey = UiKey.Create(string.Format(DeleteWindowKeyTemplate, windowEntry.WindowId));
			menuItemModel.MenuItemActions.Add(new BaseMagnetoMenuItemAction(deleteViewKey, "Delete", removeCommand, TrashIcon));
			return menuItemModel;
		}

		/// <summary>
		/// Builds the toggle button for a window row. The command variable starts as null so that
		/// its own lambda can raise CanExecuteChanged on it, and menuItemAction is assigned after
		/// the command exists; both are read only when the command runs. isWindowFavorite is
		/// captured and updated from each result, so repeated clicks alternate between pin and
		/// unpin.
		/// </summary>
		private IMagnetoMenuFavoritesToggleAction BuildFavoriteAction(Action<Func<Task>> executeMenuButtonCommand, WindowMenuEntryDto windowEntry)
		{
			MagnetoMenuFavoritesToggleAction menuItemAction = null;
			bool favoritesBlocked = false;
			DelegateCommand favoriteCommand = null;
			bool isWindowFavorite = windowEntry.IsPinned;
			favoriteCommand = new DelegateCommand(executeMethod: (() =>
				{
					// favoritesBlocked disables the button until the toggle's continuation runs,
					// so a second click cannot send an overlapping request.
					favoritesBlocked = true;
					favoriteCommand.RaiseCanExecuteChanged();
					executeMenuButtonCommand.Invoke(() =>
					{
						// This continuation runs on the UI scheduler, so the IsFavorite update and
						// the CanExecuteChanged notification happen there. The flag is reset in
						// finally even when reading Result throws. For example, starting unpinned,
						// the first click pins the window and sets IsFavorite to true, and the
						// next click unpins it.
						return ToggleFavoriteState(windowEntry, isWindowFavorite).ContinueWith(t =>
						{
							try
							{
								isWindowFavorite = t.Result;
								menuItemAction.IsFavorite = isWindowFavorite;
							}
							finally
							{
								favoritesBlocked = false;
								favoriteCommand.RaiseCanExecuteChanged();
							}
						}, _uiTaskFactory.Scheduler);
					});
				}),
				canExecuteMethod: (() => !_layoutMenuDescriptor.IsSecondaryAccount && !favoritesBlocked));
			UiKey favoriteKey = UiKey.Create(string.Format(FavoriteWindowButtonKeyTemplate, windowEntry.WindowId));
			menuItemAction = new MagnetoMenuFavoritesToggleAction(favoriteKey, favoriteCommand, isWindowFavorite);
			return menuItemAction;
		}

		/// <summary>
		/// Sends unpin when the window is currently a favorite and pin otherwise. It returns the
		/// negated input flag, through FromValue, as the new state and does not read the state back
		/// from the service.
		/// </summary>
		private Task<bool> ToggleFavoriteState(WindowMenuEntryDto windowEntry, bool isWindowFavorite)
		{
			UiKey windowId = windowEntry.WindowId;
			if (isWindowFavorite)
			{
				_layoutService.UnpinWindow(windowId);
			}
			else
			{
				_layoutService.PinWindow(windowId);
			}
			return (!isWindowFavorite).FromValue();
		}

		/// <summary>
		/// A header is a separator view model given a title and the true flag. Headers and plain
		/// separators each carry a single dummy child built by BuildDummyItem.
		/// </summary>
		private IMagnetoMenuItemViewModel BuildHeaderItem(string title)
		{
			SeparatorMenuElementDescriptor descriptor = new SeparatorMenuElementDescriptor();
			descriptor.Title = title;
			return new MagnetoMenuSeparatorViewModel(new SeparatorMenuItemModel(descriptor), Enumerable.Repeat(BuildDummyItem(), 1), true);
		}

		private IMagnetoMenuItemViewModel BuildSeparatorItem()
		{
			SeparatorMenuElementDescriptor descriptor = new SeparatorMenuElementDescriptor();
			return new MagnetoMenuSeparatorViewModel(new SeparatorMenuItemModel(descriptor), Enumerable.Repeat(BuildDummyItem(), 1), false);
		}

		/// <summary>
		/// Every command item receives the UI scheduler; tag and shortcut default to null and are
		/// passed straight through.
		/// </summary>
		private IMagnetoMenuItemViewModel BuildCommandItem(UiKey longrunningOperationKey, string title, ICommand command, object image, object tag = null, string shortcut = null)
		{
			UiKey key = longrunningOperationKey;
			CommandMenuElementDescriptor descriptor = new CommandMenuElementDescriptor();
			descriptor.Title = title;
			descriptor.Command = command;
			descriptor.Icon = image;
			return new MagnetoMenuCommandViewModel(key, new CommandMenuItemModel(descriptor), _uiTaskFactory.Scheduler, null, tag, shortcut);
		}

		/// <summary>
		/// The icon and the loaded flag both come from the window state: any state other than
		/// Unloaded counts as loaded.
		/// </summary>
		private IMagnetoMenuWindowViewModel BuildMagnetoWindowItem(UiKey key, string title, ICommand command, IMagnetoMenuFavoritesToggleAction toggleFavoriteAction, WindowMenuEntryDto windowEntry)
		{
			IAppInfo appInfo = windowEntry.AppInfo;
			ImageSource image = ImageFromWorkspaceWindowState(windowEntry.State, appInfo);
			UiKey itemKey = key;
			CommandMenuElementDescriptor descriptor = new CommandMenuElementDescriptor();
			descriptor.Title = title;
			descriptor.Command = command;
			descriptor.Icon = image;
			MagnetoMenuWindowViewModel viewModel = new MagnetoMenuWindowViewModel(itemKey, new CommandMenuItemModel(descriptor), _uiTaskFactory.Scheduler, null, toggleFavoriteAction,
				windowEntry.AppInfo?.DisplayName, windowEntry.State != MagnetoWindowState.Unloaded, windowEntry);
			// For an unloaded window that has both a grayscale and a colored icon, the colored
			// icon becomes an opacity mask over the grayscale image. Freeze makes the brush
			// immutable.
			if (windowEntry.State == MagnetoWindowState.Unloaded &&
				appInfo?.GrayscaleIcon != null && appInfo.Icon != null)
			{
				viewModel.IconOpacityMask = new ImageBrush(appInfo.Icon);
				viewModel.IconOpacityMask.Freeze();
			}
			return viewModel;
		}

		/// <summary>
		/// Placeholder child for headers and separators, with UiKey.Empty as its key and a command
		/// that does nothing.
		/// </summary>
		private IMagnetoMenuItemViewModel BuildDummyItem()
		{
			UiKey empty = UiKey.Empty;
			CommandMenuElementDescriptor descriptor = new CommandMenuElementDescriptor();
			descriptor.Title = "dummy";
			descriptor.Command = new DelegateCommand(() => { });
			return new MagnetoMenuCommandViewModel(empty, new CommandMenuItemModel(descriptor),
				_uiTaskFactory.Scheduler, null, null);
		}

		/// <summary>
		/// Unloaded windows show the app's grayscale icon or the generic unloaded image. States in
		/// the Active to Unloaded range show the app's icon or the generic loaded image.
		/// </summary>
		private static ImageSource ImageFromWorkspaceWindowState(MagnetoWindowState state, IAppInfo appInfo)
		{
			switch (state)
			{
				case MagnetoWindowState.Unloaded:
					if (appInfo != null && appInfo.GrayscaleIcon != null)
					{
						return appInfo.GrayscaleIcon;
					}
					return MultiappUnloaded;
				default:
					// Values outside the Active to Unloaded range throw, so adding a new window
					// state needs a case here.
					if (state < MagnetoWindowState.Active || state > MagnetoWindowState.Unloaded)
					{
						throw new InvalidOperationException($"Unknown set state: {state}");
					}
					if (appInfo != null && appInfo.Icon != null)
					{
						return appInfo.Icon;
					}
					return MultiappLoaded;
			}
		}

		/// <summary>
		/// Freezing makes the image immutable and usable from any thread, so the static fields can
		/// be shared across view models.
		/// </summary>
		private static BitmapImage GetBitmapImageFromResource(Uri imageUri)
		{
			BitmapImage image = new BitmapImage(imageUri);
			image.Freeze();
			return image;
		}

		/// <summary>
		/// Builds one item per LayoutChoice value, in enum order, with a check icon on the current
		/// choice.
		/// </summary>
		private IMagnetoMenuItemViewModel[] BuildLayoutChoiceMenuItems()
		{
			var descriptors = new Dictionary<LayoutChoice, CommandMenuElementDescriptor>();
			// Runs at click time, after the loop has filled descriptors, so it re-marks every
			// choice and only the clicked one keeps CheckIcon.
			Action updateDescriptors = () =>
			{
				var currentChoice = _currentLayoutChoice;
				foreach (var kv in descriptors)
				{
					kv.Value.Icon = kv.Key == currentChoice ? CheckIcon : EmptyImage;
				}
			};
			var ret = new List<IMagnetoMenuItemViewModel>();
			foreach (LayoutChoice choice in (LayoutChoice[])Enum.GetValues(typeof(LayoutChoice)))
			{
				var localChoice = choice;
				BitmapImage image = _currentLayoutChoice == choice ? CheckIcon : EmptyImage;
				// A click stores the choice in the static field first, then saves it through the
				// service, then updates the icons.
				var command = new DelegateCommand(() =>
				{
					_currentLayoutChoice = localChoice;
					_layoutService.SaveLayoutChoice(localChoice);
					updateDescriptors();
				});
				var descriptor = new CommandMenuElementDescriptor()
				{
					Title = LayoutChoiceMenuItemTitles[choice],
					Icon = image,
					Command = command
				};
				descriptors[localChoice] = descriptor;
				// string.Format writes the enum name into the key, so Saved produces a key ending
				// in "_Saved".
				ret.Add(new MagnetoMenuCommandViewModel(
					UiKey.Create(string.Format(SetLayoutOnAutobahnLaunchKeyTemplate, localChoice)),
					new CommandMenuItemModel(descriptor), _uiTaskFactory.Scheduler, null, null));
			}
			return ret.ToArray();
		}

		/// <summary>
		/// Returns empty for a null value, so the title gets no parentheses. The format is applied
		/// only to non-null values and defaults to "{0}".
		/// </summary>
		private string TruncateString(string value, int maxLength, string format)
		{
			if (value == null)
			{
				return string.Empty;
			}
			if (format == null) format = "{0}";
			// Longer values keep maxLength - 2 characters plus "...". With maxLength 17 and a
			// 30-character title, the result is 15 characters plus "...", 18 in total. Values at
			// or under the limit stay whole.
			string shortened = (value.Length <= maxLength) ? value : value.Substring(0, maxLength - 2) + "...";
			return string.Format(format, shortened);
		}
	}
}
