/*
 * Pairs a window id with its running and saved layouts and passes change notices from either
 * layout on as one window-level event. Both layout setters drop a layout that has no Dto, detach
 * the handler from the old layout and attach it to the new one. As a result, only the layouts
 * currently held can raise MappingsChanged.
 */
using System;
using BrariVan.Toolbar.Foundation.Workspaces;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public class StorableWindow : IStorableWindow<WindowLayoutItem>
	{
		#region Instance Properties
		public UiKey WindowId { get; set; }
		WindowLayoutItem _running;

		/// <summary>
		/// Layout of this window when the window is currently running. This layout is not saved as yet.
		/// </summary>
		public WindowLayoutItem Running
		{
			get { return _running; }
			set
			{
				if (_running != null)
					_running.MappingsChanged -= OnMappingsChanged;

				_running = NullIfIncomplete(value);

				if (_running != null)
					_running.MappingsChanged += OnMappingsChanged;
			}
		}

		WindowLayoutItem _saved;

		/// <summary>
		/// Layout of this window when the window is saved.
		/// </summary>
		public WindowLayoutItem Saved
		{
			get { return _saved; }
			set
			{
				if (_saved != null)
					_saved.MappingsChanged -= OnMappingsChanged;

				_saved = NullIfIncomplete(value);

				if (_saved != null)
					_saved.MappingsChanged += OnMappingsChanged;
			}
		}
		#endregion

		#region Other Methods
		/// <summary>
		/// Treats a layout without a Dto as absent, so the property then reads null.
		/// </summary>
		WindowLayoutItem NullIfIncomplete(WindowLayoutItem window)
		{
			return window == null || window.Dto == null ? null : window;
		}
		#endregion

		public StorableWindow()
		{
		}

		/// <summary>
		/// Assigns through the properties, so the Dto check and the event wiring also apply to
		/// constructor arguments.
		/// </summary>
		public StorableWindow(UiKey windowId, WindowLayoutItem running, WindowLayoutItem saved)
		{
			this.WindowId = windowId;
			this.Running = running;
			this.Saved = saved;
		}

		#region Other Methods
		/// <summary>
		/// Copies each layout with its own MakeCopy; the copy starts with no MappingsChanged
		/// subscribers.
		/// </summary>
		public StorableWindow MakeCopy()
		{
			return new StorableWindow(WindowId, Running?.MakeCopy(), Saved?.MakeCopy());
		}
		#endregion

		#region Events
		public event Action<StorableWindow> MappingsChanged;

		/// <summary>
		/// Passes the window to listeners, not the layout that changed.
		/// </summary>
		void OnMappingsChanged(WindowLayoutItem changedItem)
		{
			MappingsChanged?.Invoke(this);
		}
		#endregion
	}
}
