/*
 * Keeps the in-memory list of secondary logins. It combines user-added items, persisted under a
 * preferences key, with linked items taken from the main session. Initialize loads the saved
 * items, then either subscribes to authentication to merge in linked logins or just raises the
 * update event. Lookups put linked items first, so a linked login wins over a manual one with the
 * same name. A feature flag decides whether names compare ignoring case. Edits change _items under
 * _sync, then raise SecondaryLoginCollectionUpdated and save only the non-linked items in the
 * background.
 */
using System;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Domain.Shared;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Model.SecondaryLogins;

namespace BrariVan.Toolbar.Foundation.Model.SecondaryLogins
{
	[ManualRegistration]
	internal sealed class SecondaryLoginCache : ISecondaryLoginCache, IToolbarApplicationService, IDisposable
	{
		private const string LoginItemsKey = "Toolbar/SecondaryLogins";
		private readonly IToolbarContext _toolbarContext;
		private readonly IPreferencesManager _preferencesManager;
		private readonly IFeatureFlagManager _featureFlagManager;
		private readonly object _sync = new object();
		/// <summary>
		/// Adds and removes build a new array. AddOrUpdateSecondaryLogin and ModifySecondaryLogin
		/// change existing items in place.
		/// </summary>
		private LoginItem[] _items = new LoginItem[0];

		public event Action SecondaryLoginCollectionUpdated = delegate { };

		public SecondaryLoginCache(IToolbarContext toolbarContext,
			IFeatureFlagManager featureFlagManager,
			Func<IPreferencesManager> preferencesManagerFactory)
		{
			_toolbarContext = toolbarContext;
			_featureFlagManager = featureFlagManager;
			// Created once and reused for both loading and saving.
			_preferencesManager = preferencesManagerFactory();
		}

		public ILoginItem Find(string name)
		{
			// The comparison defaults to case-sensitive. A failing flag lookup is logged and
			// leaves it that way.
			var comparisonType = StringComparison.InvariantCulture;
			try
			{
				if (_featureFlagManager.GetFlagValue("toolbar.secondary.filter_ignore_case", false))
					comparisonType = StringComparison.InvariantCultureIgnoreCase;
			}
			catch (Exception exception)
			{
				Log.Warn(exception);
			}

			lock (_sync)
			{
				// OrderBy in LINQ is stable, so linked items come first and keep their relative
				// order. With ignore-case on, a manual "Bob" and a linked "bob" make Find("BOB")
				// return the linked one.
				return _items
					.OrderByDescending(x => x.IsLinked)
					.FirstOrDefault(x => string.Equals(x.Name, name, comparisonType));
			}
		}

		public ILoginItem[] GetAll()
		{
			var ignoreCase = false;
			try
			{
				ignoreCase = _featureFlagManager.GetFlagValue("toolbar.secondary.filter_ignore_case", false);
			}
			catch (Exception exception)
			{
				Log.Warn(exception);
			}

			lock (_sync)
			{
				return _items
					.OrderByDescending(x => x.IsLinked)
					.DistinctBy(x => ignoreCase ? x.Name.ToLower() : x.Name)
					.Cast<ILoginItem>()
					.ToArray();
			}
		}

		public async System.Threading.Tasks.Task Initialize()
		{
			try
			{
				var items = await _preferencesManager.GetValueAsync<LoginItem[]>(LoginItemsKey);
				// A null result, or a failed load, leaves the cache as it was, which is initially
				// empty.
				if (items != null)
				{
					lock (_sync)
					{
						_items = items;
					}
				}
			}
			catch (Exception ex)
			{
				Log.Warn("Exception happened while loading preferences", ex);
			}

			if (await _featureFlagManager.GetFlagValueAsync("toolbar.secondary.enable_linked_logins", false))
			{
				// Later authentications also refresh linked items. The current session may be
				// null, which UpdateLinkedSecondaryLogins tolerates.
				_toolbarContext.Authenticated += UpdateLinkedSecondaryLogins;
				UpdateLinkedSecondaryLogins(_toolbarContext.Session);
			}
			else
			{
				SecondaryLoginCollectionUpdated();
			}
		}

		private void UpdateLinkedSecondaryLogins(ISession mainLoginSession)
		{
			var linkedSecondaryLogins = mainLoginSession?.LinkedSecondaryLogins;
			// When the session has no linked logins, the old linked items stay as they are, but
			// the update event still fires.
			if (linkedSecondaryLogins != null && linkedSecondaryLogins.Count > 0)
			{
				Log.Info($"UpdateLinkedSecondaryLogins, LinkedSecondaryLogins: {string.Join(", ", linkedSecondaryLogins)}");
				lock (_sync)
				{
					// Linked items are replaced as a whole: every existing linked entry is dropped
					// and one new item is added per name.
					_items = _items
						.Where(x => !x.IsLinked)
						.Concat(linkedSecondaryLogins.Select(name => new LoginItem { Name = name, IsLinked = true }))
						.ToArray();
				}
			}
			SecondaryLoginCollectionUpdated();
		}

		public void AddOrUpdateSecondaryLogin(ISession login)
		{
			Argument.RequireNotNull(login, "login");
			Log.InfoFormat("AddOrUpdateSecondaryLogin '{0}'", login.UserLogin);

			var hasChanges = false;
			lock (_sync)
			{
				// The name must match exactly, unlike Find's flag-driven comparison. An existing
				// item only gets its session replaced, with no save or event.
				var item = _items.FirstOrDefault(x => x.Name == login.UserLogin);
				if (item == null)
				{
					Log.InfoFormat("New secondary login added '{0}'", login.UserLogin);
					_items = _items
						.Concat(new[] { new LoginItem { Name = login.UserLogin, Session = login } })
						.ToArray();
					hasChanges = true;
				}
				else
				{
					Log.InfoFormat("Secondary login session updated '{0}'", login.UserLogin);
					item.Session = login;
				}
			}
			if (hasChanges)
				SaveAndNotifyAboutChanges();
		}

		public void DeleteSecondaryLogin(ILoginItem loginItem)
		{
			Argument.RequireNotNull(loginItem, "loginItem");
			Argument.Require(!loginItem.IsLinked, "loginItem", "Linked secondary login can't be deleted");
			Log.InfoFormat("DeleteSecondaryLogin '{0}'", loginItem.Name);

			lock (_sync)
			{
				// The event and the save run even when no item matched the name.
				var item = _items.FirstOrDefault(x => x.Name == loginItem.Name);
				if (item != null)
					_items = _items
					.Except(new[] { item })
					.ToArray();
			}
			SaveAndNotifyAboutChanges();
		}

		public void ModifySecondaryLogin(ILoginItem loginItem, string name)
		{
			Argument.RequireNotNull(loginItem, "loginItem");
			Argument.RequireNotNull(name, "name");
			Argument.Require(!loginItem.IsLinked, "loginItem", "Linked secondary login can't be modified");
			Log.InfoFormat("ModifySecondaryLogin '{0}'->'{1}'", loginItem.Name, name);

			// Renaming to the same name returns before saving or notifying.
			if (loginItem.Name == name)
				return;
			lock (_sync)
			{
				// This matches by reference, so only an item obtained from this cache is renamed.
				// Otherwise nothing changes, yet the save and the event still run.
				var item = _items.FirstOrDefault(x => x == loginItem);
				if (item != null)
				{
					item.Name = name;
					// The session belonged to the old name, so it is dropped.
					item.Session = null;
				}
			}
			SaveAndNotifyAboutChanges();
		}

		private static readonly ILog Log = LogManager.GetLogger<SecondaryLoginCache>();

		private void SaveAndNotifyAboutChanges()
		{
			Log.Info("SecondaryLoginCollectionUpdated");
			// The event is raised before the snapshot is taken. The write then runs on the thread
			// pool, and its errors are only logged.
			SecondaryLoginCollectionUpdated();
			LoginItem[] secondaryLogins;
			lock (_sync)
			{
				// Linked items are not persisted; they are rebuilt from the session.
				secondaryLogins = _items.Where(x => !x.IsLinked).ToArray();
			}
			TaskHelper
				.ScheduleOnThreadPool(() => _preferencesManager.WriteValueAsync(LoginItemsKey, secondaryLogins))
				.IgnoreAwait(Log, "Exception happened during saving Secondary Logins to preferences");
		}

		public void Dispose()
		{
			_toolbarContext.Authenticated -= UpdateLinkedSecondaryLogins;
		}
	}
}
