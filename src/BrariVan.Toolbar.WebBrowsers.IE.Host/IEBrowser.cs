/*
 * Hosts one web browser control in its own WPF window, on a dedicated STA thread with its own
 * Dispatcher, and passes the control's events on to a host callback adaptor. Initialize starts
 * that thread, builds the window, navigates to the start URL and waits, up to a time limit, for
 * the first top-level navigation to complete or for a popup window to load. Control events
 * (navigation, errors, authentication, title, geometry, new windows, closing) are marshalled onto
 * the owning Dispatcher. Injected JavaScript calls back through the scripting object. Closing goes
 * through a fake navigation that runs the page's beforeunload handling; once it is confirmed,
 * non-popup browsers ask the adaptor to close and popups dispose themselves. Popups opened by the
 * page become child instances with negative ids and are disposed with their parent.
 */
namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Net;
	using System.Reactive.Disposables;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Interop;
	using System.Windows.Media;
	using System.Windows.Threading;

	using global::Common.Logging;

	using BrariVan.Toolbar.Foundation;
	using BrariVan.Toolbar.Foundation.Collections;
	using BrariVan.Toolbar.Foundation.InternetExplorer;
	using BrariVan.Toolbar.Foundation.Native;
	using BrariVan.Toolbar.Foundation.Threading;
	using BrariVan.Toolbar.WebBrowsers.Common;
	using BrariVan.Toolbar.WebBrowsers.Contracts;

	using Window = System.Windows.Window;

	/// <summary>
	/// Behaviour depends on the browser type. Popup instances manage a real visible window
	/// themselves. Other types keep a zero-size, off-screen window and pass size, title, window
	/// actions and closing to the callback adaptor. Authentication instances also skip all script
	/// injection.
	/// </summary>
	internal sealed class IEBrowser
	{
		private const string DefaultTitle = "Autobahn";
		private const string AboutBlank = "about:blank";
		/// <summary>
		/// Navigating here during TryClose makes the page run its unload handling. A later
		/// NavigateError or NavigateComplete for this URL means the page let itself unload, and it
		/// cannot be confused with a real about:blank page.
		/// </summary>
		private const string WindowClosedFakeUrl = "about:lanritia_browser_window_closed";

		/// <summary>
		/// Shared by every instance. Each popup takes the negated result of an atomic increment, so
		/// the first popup gets id -1 and the second -2. These ids stay apart from ids given as
		/// positive numbers.
		/// </summary>
		private static int _popUpCounter;

		private static readonly ILog Log = LogManager.GetLogger<IEBrowser>();

		/// <summary>
		/// Initialize waits at most this long before it logs a warning and returns anyway.
		/// </summary>
		private static readonly TimeSpan MaxInitializationTime = TimeSpan.FromSeconds(30);
		/// <summary>
		/// After TryClose starts a close, this much time passes before a dialog-shown event is
		/// reported, unless the close has been confirmed by then.
		/// </summary>
		private static readonly TimeSpan OnBeforeUnloadHeuristicTimeout = TimeSpan.FromSeconds(1);

		private readonly IWebBrowserHostCallbackAdaptor _callbackAdaptor;
		private readonly ITimedTaskFactory _timedTaskFactory;
		private readonly IWebBrowserEventsListenerFactory _webBrowserEventsListenerFactory;
		private readonly IEBrowserType _browserType;
		private readonly bool _disableOnBeforeUnloadDialogs;
		/// <summary>
		/// Completes with null on the first top-level NavigateComplete, or as soon as a popup
		/// window has loaded. Faults if the thread or the window fails, and is cancelled if the
		/// window closes before initialization. The Try* calls mean only the first outcome counts.
		/// </summary>
		private readonly TaskCompletionSource<object> _initTaskCompletionSource = new TaskCompletionSource<object>();
		/// <summary>
		/// Filled by AddChild on a thread-pool task and emptied by RemoveChild. Dispose iterates
		/// over a copy because RemoveChild changes the list.
		/// </summary>
		private readonly List<IEBrowser> _childBrowsers = new List<IEBrowser>();

		/// <summary>
		/// Set once a top-level navigation completes. If the window closes while this is still
		/// false, the initialization task is cancelled.
		/// </summary>
		private volatile bool _initialized;
		private Dispatcher _dispatcher;
		private IComWebBrowser _browserControl;
		private Window _window;
		/// <summary>
		/// 0 or 1, switched with Interlocked. TryClose sets it. OnBeforeUnloadCompleted clears it,
		/// and so does a confirmed close seen in OnNavigateError or OnNavigateComplete.
		/// </summary>
		private int _closingInProgress;
		private volatile bool _closed;
		private volatile bool _closeConfirmed;
		/// <summary>
		/// An int so that Interlocked.Exchange can make Dispose run only once. The window loader
		/// also reads it, to skip showing and navigating a real window when disposal has already
		/// begun.
		/// </summary>
		private volatile int _disposed;
		/// <summary>
		/// Starts as the initial URL and is replaced by each main-frame BeforeNavigate.
		/// OnAuthenticate uses it to look up credentials.
		/// </summary>
		private volatile string _navigatingUrl = AboutBlank;
		private volatile string _navigatedUrl = AboutBlank;
		/// <summary>
		/// Set by NavigateError for the main frame, read and reset by the next top-level
		/// NavigateComplete, and cleared again whenever a new main-frame navigation starts.
		/// </summary>
		private WinInetErrors _errorDuringNavigation = WinInetErrors.OK;

		/// <summary>
		/// A no-op default handler, so raising the event never meets a null delegate.
		/// </summary>
		public event Action<IEBrowser> OnClosed = s => { };
		/// <summary>
		/// Holds beforeunload results under a GUID per request. InvokeOnBeforeClose reads the entry
		/// for its id, and SetOnBeforeUnloadResult fills it when the page script reports back.
		/// </summary>
		private readonly AwaitableDictionary<string, string> _onBeforeUnloadResults = new AwaitableDictionary<string, string>();

		public IEBrowser(
			int id,
			IWebBrowserHostCallbackAdaptor callbackAdaptor,
			ITimedTaskFactory timedTaskFactory,
			IWebBrowserEventsListenerFactory webBrowserEventsListenerFactory,
			IEBrowserType browserType,
			bool disableOnBeforeUnloadDialogs)
		{
			_callbackAdaptor = callbackAdaptor;
			_browserType = browserType;
			_disableOnBeforeUnloadDialogs = disableOnBeforeUnloadDialogs;
			_timedTaskFactory = timedTaskFactory;
			_webBrowserEventsListenerFactory = webBrowserEventsListenerFactory;
			Id = id;
		}

		public int Id { get; }
		public IntPtr Hwnd { get; private set; }

		/// <summary>
		/// Returns once initialization has finished or MaxInitializationTime has passed. A timeout
		/// only logs a warning, and the browser goes on loading on its own thread afterwards.
		/// </summary>
		public async Task Initialize(string url = null)
		{
			// A null URL starts the browser on about:blank.
			_navigatingUrl = url ?? AboutBlank;
			Log.InfoFormat("Browser {0} initializing url='{1}'", Id, _navigatingUrl);

			LoadBrowserWindowOnOwnDispatcher();

			if (await _timedTaskFactory.TimeoutAfter(_initTaskCompletionSource.Task, MaxInitializationTime))
			{
				Log.InfoFormat("Browser {0} successfully initialized and started to load the target page. Initial url='{1}'", Id, _navigatingUrl);
			}
			else
			{
				Log.WarnFormat("Browser {0} initialization timeout: the target page loading has not started after {1} seconds of waiting. Showing empty page to user...", Id, MaxInitializationTime.TotalSeconds);
			}
		}

		/// <summary>
		/// A false result means the close is pending: the page's beforeunload handling runs first,
		/// and the browser closes later through CloseBrowser. A true result, given only when a
		/// close is already in progress, tells the caller to close at once without waiting again.
		/// </summary>
		public bool TryClose()
		{
			Log.InfoFormat("Browser {0} TryClose", Id);
			if (Interlocked.Exchange(ref _closingInProgress, 1) == 1)
			{
				Log.WarnFormat("Browser {0} TryClose invoked when closing is already in progress. Closing the window immediately...", Id);
				// already in progress, so immediately confirm close by timeout
				return true;
			}

			// Replaces window.onbeforeunload with a one-shot wrapper. It calls the page's own
			// handler and every listener the hook script diverted, then restores the original
			// handler. Any truthy result, which would make the browser ask the user, is dropped
			// and reported through onBeforeUnloadDialogSuppressed.
			if (_disableOnBeforeUnloadDialogs)
			{
				ExecuteJavaScriptSafe("ApplyOnBeforeUnloadListeners", @"
            (function () {
                try
                {
                    var curOnBeforeUnload = window.onbeforeunload;
                    window.onbeforeunload = function(evt) {
                        var result = undefined;
                        if (curOnBeforeUnload) {
                            result = curOnBeforeUnload(evt);
                        }
                        if (window.attachedOnBeforeUnloadListeners) {
                            for (var i=0; i<window.attachedOnBeforeUnloadListeners.length; i++) {
                                result = window.attachedOnBeforeUnloadListeners[i](evt) || result;
                            }
                        }
                        window.onbeforeunload = curOnBeforeUnload;
                        if (result) {
                            window.external.onBeforeUnloadDialogSuppressed();
                            result = undefined
                        }
                        return result;
                    }
                }
                catch(e)
                {
                    window.external.reportError(e.message, document.url, -1);
                }
            })();");
			}
			else // TSKB-57419 refrained from sending MIS event in case "suppress onbeforeunload" enabled because of single site worked
			if (_browserType != IEBrowserType.Popup)
			{
				// can be incorrect for pages showing dialog by the first timer event only after IE pops up confirmation dialog by itself (seek heartbeat) 
				_timedTaskFactory
					.Delay(OnBeforeUnloadHeuristicTimeout)
					.ContinueWith(
						t =>
						{
							// If the fake navigation has not confirmed the close within
							// OnBeforeUnloadHeuristicTimeout, the page is taken to be showing its
							// confirmation dialog, and the "onbeforeunload-dialog-shown" MIS event
							// is registered. Popups never register it, and neither does the
							// suppressing branch above.
							if (_closeConfirmed)
							{
								return;
							}

							_callbackAdaptor.RegisterMisEvent(Id, new WebBrowserMisEventDto { Type = "onbeforeunload-dialog-shown" });
						},
						TaskScheduler.Default)
					.IgnoreAwait(Log, "Exception while registering MIS event");
			}

			// applying fake navigation to eliminate 'about:blank' from user navigation history
			// and to be able to distinguish a page being closed by the IE WindowClosing event from 'about:blank'
			_browserControl.Navigate(WindowClosedFakeUrl);
			// The fake navigation leads to OnNavigateError or OnNavigateComplete for
			// WindowClosedFakeUrl, which confirms the close. If the user keeps the page, only
			// OnBeforeUnloadCompleted fires, and it clears _closingInProgress so a later TryClose
			// starts over.
			return false;
		}

		/// <summary>
		/// Reached from the page's beforeunload listener through a 1 ms timer. The timer runs only
		/// after any confirmation dialog has been dismissed, so clearing the flag here re-arms
		/// TryClose whichever answer the user gave.
		/// </summary>
		public void OnBeforeUnloadCompleted()
		{
			Log.InfoFormat("Browser {0} OnBeforeUnloadCompleted", Id);
			Interlocked.Exchange(ref _closingInProgress, 0);
		}

		/// <summary>
		/// Called by the onbeforeunload wrapper that TryClose installs, when it has dropped a
		/// prompt. Popups report nothing.
		/// </summary>
		public void OnBeforeUnloadDialogSuppressed()
		{
			Log.InfoFormat("Browser {0} OnBeforeUnloadDialogSuppressed", Id);

			if (_browserType != IEBrowserType.Popup)
			{
				_callbackAdaptor.RegisterMisEvent(Id, new WebBrowserMisEventDto { Type = "onbeforeunload-dialog-subdue" });
			}
		}

		/// <summary>
		/// Runs at most once. It disposes the child popups first, then raises OnClosed so that a
		/// parent can unlink this instance, and finally closes the window synchronously on the
		/// owning Dispatcher. Closing the window sets off the Closed handlers, which detach the
		/// control events and shut the Dispatcher down.
		/// </summary>
		public void Dispose()
		{
			if (Interlocked.Exchange(ref _disposed, 1) != 0)
			{
				// dispose executed only once
				return;
			}

			// Iterates over a copy, because RemoveChild removes entries from _childBrowsers. A
			// failing child is logged and does not stop the others.
			foreach (var childBrowser in _childBrowsers.ToList())
			{
				Log.Info($"Dispose child popup browser {childBrowser.Id}");
				try
				{
					// Remove child synchronously
					RemoveChild(childBrowser);
					childBrowser.Dispose();
				}
				catch (Exception t)
				{
					Log.Error($"Failed to dispose child popup browser {childBrowser.Id}", t);
				}
			}

			// Raised before the window closes, so a parent's RemoveChild, attached in AddChild,
			// drops this instance right away.
			OnClosed(this);

			// Unmanaged resources of IE Control can be finalized only on the GUI thread being owner of the unmanaged object

			_dispatcher.Invoke(() =>
			{
				Log.Info($"Browser {Id} disposing");
				_window?.Close();
			});
		}

		/// <summary>
		/// Each browser gets its own STA thread named "UI" plus its Id, because the COM control and
		/// its WPF window need an STA message loop. The window load is queued before
		/// Dispatcher.Run, so it runs as soon as the loop starts. The loop ends after the window's
		/// Closed handler starts Dispatcher shutdown. Failures at any stage fault the
		/// initialization task.
		/// </summary>
		private void LoadBrowserWindowOnOwnDispatcher()
		{
			try
			{
				Log.TraceFormat("Browser {0} creating own STA thread", Id);
				var thread = new Thread(() =>
				{
					try
					{
						Log.InfoFormat("Browser {0} running the own Dispatcher message queue", Id);
						_dispatcher = Dispatcher.CurrentDispatcher;
						_dispatcher.UnhandledException += OnDispatcherUnhandledException;
						// This async lambda runs as a void delegate, so all its exceptions are
						// caught inside it and passed to the initialization task.
						_dispatcher.BeginInvoke(new Action(async () =>
						{
							try
							{
								_window = await LoadBrowserWindow();
								EventHandler windowOnClosed = null;
								// Removes itself and starts Dispatcher shutdown at SystemIdle
								// priority, so work already queued runs first. The
								// HasShutdownStarted check avoids asking for shutdown twice.
								windowOnClosed = (sender, args) =>
								{
									Log.InfoFormat("Browser {0} shutting down browser thread", Id);
									_window.Closed -= windowOnClosed;
									_dispatcher.UnhandledException -= OnDispatcherUnhandledException;
									if (!_dispatcher.HasShutdownStarted)
									{
										_dispatcher.BeginInvokeShutdown(DispatcherPriority.SystemIdle);
									}
								};
								_window.Closed += windowOnClosed;
								// Popups count as initialized as soon as their window exists,
								// without waiting for the first navigation to complete.
								if (_browserType == IEBrowserType.Popup)
								{
									// Popup window never listened to adaptor task itself, so it must be listened now to complete initialization
									_initTaskCompletionSource.TrySetResult(null);
								}
							}
							catch (Exception t)
							{
								_initTaskCompletionSource.TrySetException(t);
							}
						}));

						// Only Ordinary browsers get a click-event listener, and it is disposed
						// when the message loop ends. Other types use Disposable.Empty, so the
						// same using block fits every case.
						using (_browserType == IEBrowserType.Ordinary ? _webBrowserEventsListenerFactory.CreateListener(ClickEventDispatcherHookObservableFactory.CreateClickEventObservable()) : Disposable.Empty)
						{
							Dispatcher.Run();
						}

						Log.InfoFormat("Browser {0} thread exiting", Id);
					}
					catch (Exception e)
					{
						_initTaskCompletionSource.TrySetException(e);
					}
				});
				thread.SetApartmentState(ApartmentState.STA);
				thread.Name = "UI" + Id;
				thread.Start();
			}
			catch (Exception e)
			{
				_initTaskCompletionSource.TrySetException(e);
			}
		}

		/// <summary>
		/// Popups get a visible, self-managed window. The other types get a hidden window driven
		/// from outside.
		/// </summary>
		private Task<IEBrowserWindow> LoadBrowserWindow()
		{
			Log.InfoFormat("Browser {0} loading window", Id);
			return _browserType != IEBrowserType.Popup ? LoadExternallyControlledBrowserWindow() : LoadPopupBrowserWindow();
		}

		/// <summary>
		/// Up to 5 failed attempts, 200 ms apart. For example, if attempts 1 and 2 throw and
		/// attempt 3 succeeds, the log shows 2 retry-attempts and the window is returned. After a
		/// fifth failure the last exception is rethrown. Once disposal has begun, a bare
		/// IEBrowserWindow is returned so the loop ends without navigating.
		/// </summary>
		private async Task<IEBrowserWindow> LoadExternallyControlledBrowserWindow()
		{
			var retryAttempt = 0;
			IEBrowserWindow window = null;
			Exception exception = null;
			Stopwatch sw = Stopwatch.StartNew();
			while (window == null && retryAttempt < 5)
			{
				try
				{
					if (_disposed == 1)
					{
						window = new IEBrowserWindow();
					}
					else
					{
						window = await ShowIEWindow();
					}
					// Cleared after a success, so a failure from an earlier attempt is not
					// rethrown.
					exception = null;
				}
				catch (Exception e)
				{
					window = null;
					retryAttempt++;
					exception = e;
					await Task.Delay(TimeSpan.FromSeconds(0.2));
				}
			}
			sw.Stop();
			if (exception != null)
			{
				Log.Info($"BrowserId = {Id} window is not created after {retryAttempt} retry-attempts, taken {sw.Elapsed.TotalMilliseconds} milliseconds");
				throw exception;
			}
			Log.Info($"BrowserId = {Id} window is created with {retryAttempt} retry-attempts, taken {sw.Elapsed.TotalMilliseconds} milliseconds");
			return window;
		}

		/// <summary>
		/// A zero-size, borderless, off-screen window at -10000,-10000 that stays out of the
		/// taskbar and is never activated. It exists only to host the control, and its visible
		/// placement goes through the adaptor in Resize and ApplyWindowAction.
		/// </summary>
		private async Task<IEBrowserWindow> ShowIEWindow()
		{
			var window = new IEBrowserWindow
				{
					WindowStartupLocation = WindowStartupLocation.Manual,
					Left = -10000,
					Top = -10000,
					Width = 0,
					Height = 0,
					WindowStyle = WindowStyle.None,
					ShowInTaskbar = false,
					ShowActivated = false,
					ResizeMode = ResizeMode.NoResize
				};

			try
			{
				await PrepareAndNavigate(window, _navigatingUrl);
			}
			catch (Exception)
			{
				// Removes the handlers that PrepareAndNavigate attached, so a discarded window
				// cannot report into this instance. Disposal errors are ignored so that the
				// original exception is rethrown for the retry loop.
				UnSubscribeOnWindowEvents(window);
				UnSubscribeOnBrowserEvents();
				try
				{
					window.Dispose();
				}
				catch (Exception)
				{
				}
				throw;
			}

			return window;
		}

		/// <summary>
		/// The order matters. SourceInitialized is attached before Show so the window handle is
		/// caught. Control events are attached only after the control reports it is initialized,
		/// and before Navigate, so the first BeforeNavigate and NavigateComplete are seen.
		/// </summary>
		private async Task PrepareAndNavigate(IEBrowserWindow window, string url)
		{
			SubscribeOnWindowEvents(window);
			ShowBrowserWindow(window);
			await window.BrowserObject.Initialized;
			SubscribeOnBrowserEvents(window);
			Log.InfoFormat("NAVIGATE to {0}", url);
			window.BrowserObject.Navigate(url);
		}

		/// <summary>
		/// The popup starts minimized, borderless and out of the taskbar while it navigates. It is
		/// then sized to 1280x800 device pixels, and 500 ms later it becomes a normal bordered,
		/// activated taskbar window.
		/// </summary>
		private async Task<IEBrowserWindow> LoadPopupBrowserWindow()
		{
			var window = new IEBrowserWindow
				{
					Title = DefaultTitle,
					Icon = IEIconProvider.GetIcon(),
					ShowActivated = false,
					ShowInTaskbar = false,
					WindowStyle = WindowStyle.None,
					WindowState = WindowState.Minimized
				};

			await PrepareAndNavigate(window, _navigatingUrl);

			Log.DebugFormat("Browser {0} - applying default size", Id);
			// The device size is converted through the window's from-device transform. If that
			// transform scales by 1/1.5, for example, the window becomes about 853x533 units.
			var defaultSize = window.GetTransformFromDeviceMatrix().Transform(new Point(1280, 800));
			window.Width = defaultSize.X;
			window.Height = defaultSize.Y;
			// Queued rather than awaited, so the window is returned, and initialization completes,
			// before the delayed show.
			_dispatcher.BeginInvoke(new Action(async () =>
				{
					// if actual width < expected the page autosized to 800 by IE, no other option found
					await Task.Delay(500);
					Log.InfoFormat("Browser {0} Show window", Id);
					window.ShowActivated = true;
					window.ShowInTaskbar = true;
					window.WindowStyle = WindowStyle.SingleBorderWindow;
					window.WindowState = WindowState.Normal;
				})).Task.IgnoreAwait(Log, "Exception on delayed showing popup window");

			return window;
		}

		private void ShowBrowserWindow(IEBrowserWindow window)
		{
			Log.InfoFormat("Browser {0} Show window", Id);
			window.Show();
			Log.TraceFormat("Browser {0} successfully loaded", Id);
		}

		private void SubscribeOnWindowEvents(IEBrowserWindow window)
		{
			window.SourceInitialized += OnSourceInitialized;
		}

		/// <summary>
		/// One-shot: it detaches itself, records the native handle in Hwnd, and reports a
		/// successful load to the adaptor.
		/// </summary>
		private void OnSourceInitialized(object sender, EventArgs e)
		{
			var window = (Window)sender;
			UnSubscribeOnWindowEvents(window);

			Hwnd = new WindowInteropHelper(window).Handle;
			Log.InfoFormat("Browser {0} window handle initialized: {1}", Id, Hwnd);
			_callbackAdaptor.LoadStatusChanged(Id, new WebBrowserLoadStatusChangedDto { Successfully = true });
		}

		private void UnSubscribeOnWindowEvents(Window window)
		{
			window.SourceInitialized -= OnSourceInitialized;
		}

		/// <summary>
		/// Stores the control for the rest of the class and attaches every handler that
		/// UnSubscribeOnBrowserEvents removes. The scripting object becomes window.external for the
		/// injected scripts (reportError, onBeforeUnloadCompleted, setOnBeforeUnloadResult and the
		/// others). The Closed handler cancels initialization that has not finished, detaches the
		/// events and sets _closed.
		/// </summary>
		private void SubscribeOnBrowserEvents(IEBrowserWindow window)
		{
			_browserControl = window.BrowserObject;
			_browserControl.Authenticate += OnAuthenticate;
			_browserControl.BeforeNavigate2 += OnBeforeNavigate;
			_browserControl.NavigateComplete2 += OnNavigateComplete;
			_browserControl.NavigateError += OnNavigateError;
			_browserControl.SecurityProblem += OnSecurityProblem;
			_browserControl.ObjectForScripting = new IEScriptingObject(this, _callbackAdaptor);

			_browserControl.NewWindow3 += WebBrowser2OnNewWindow3;
			_browserControl.DocumentComplete += OnDocumentComplete;
			_browserControl.TitleChange += OnTitleChange;
			_browserControl.OnVisible += WebBrowserEvents2OnOnVisible;
			_browserControl.WindowSetLeft += WebBrowserEvents2OnWindowSetLeft;
			_browserControl.WindowSetTop += WebBrowserEvents2OnWindowSetTop;
			_browserControl.WindowSetWidth += WebBrowserEvents2OnWindowSetWidth;
			_browserControl.WindowSetHeight += WebBrowserEvents2OnWindowSetHeight;
			_browserControl.WindowClosing += BrowserControlOnWindowClosing;

			EventHandler onClosed = null;
			onClosed = (sender, args) =>
			{
				Log.InfoFormat("Browser {0} window closed: disposing the browser control", Id);
				window.Closed -= onClosed;
				if (!_initialized)
				{
					_initTaskCompletionSource.TrySetCanceled();
				}
				UnSubscribeOnBrowserEvents();
				_closed = true;
			};
			window.Closed += onClosed;
		}

		/// <summary>
		/// Must mirror SubscribeOnBrowserEvents handler for handler. Setting ObjectForScripting to
		/// null cuts the page's window.external link back to this instance.
		/// </summary>
		private void UnSubscribeOnBrowserEvents()
		{
			_browserControl.Authenticate -= OnAuthenticate;
			_browserControl.BeforeNavigate2 -= OnBeforeNavigate;
			_browserControl.NavigateComplete2 -= OnNavigateComplete;
			_browserControl.NavigateError -= OnNavigateError;
			_browserControl.SecurityProblem -= OnSecurityProblem;
			_browserControl.ObjectForScripting = null;

			_browserControl.NewWindow3 -= WebBrowser2OnNewWindow3;
			_browserControl.DocumentComplete -= OnDocumentComplete;
			_browserControl.TitleChange -= OnTitleChange;
			_browserControl.OnVisible -= WebBrowserEvents2OnOnVisible;
			_browserControl.WindowSetLeft -= WebBrowserEvents2OnWindowSetLeft;
			_browserControl.WindowSetTop -= WebBrowserEvents2OnWindowSetTop;
			_browserControl.WindowSetWidth -= WebBrowserEvents2OnWindowSetWidth;
			_browserControl.WindowSetHeight -= WebBrowserEvents2OnWindowSetHeight;
			_browserControl.WindowClosing -= BrowserControlOnWindowClosing;
		}

		private void OnSecurityProblem(object sender, SecurityProblemEventArgs e)
		{
			Log.WarnFormat("Browser {0} SECURITY PROBLEM: {1}; retvalue={2}", Id, e.problem, e.retvalue);
		}

		/// <summary>
		/// For non-popups the control's own close is cancelled so the window stays, and
		/// CloseBrowser asks the adaptor instead. Popups let the close go ahead and dispose
		/// themselves.
		/// </summary>
		private void BrowserControlOnWindowClosing(object sender, WindowClosingEventArgs windowClosingEventArgs)
		{
			Log.DebugFormat("Browser {0} OnWindowClosing", Id);

			if (_browserType != IEBrowserType.Popup)
			{
				windowClosingEventArgs.Cancel = true;
			}

			CloseBrowser();
		}

		/// <summary>
		/// Runs on the owning Dispatcher and does nothing once the window has closed. A show
		/// request is honoured only when ShowInTaskbar is true, which holds only for popups after
		/// their delayed show, so hidden host windows stay hidden.
		/// </summary>
		private void WebBrowserEvents2OnOnVisible(object sender, OnVisibleEventHandlerArgs args)
		{
			Log.DebugFormat("Browser {0} WebBrowserEvents2OnOnVisible({1})", Id, args.IsVisible);
			InvokeAsync(() =>
			{
				if (_closed)
				{
					return;
				}
				try
				{
					if (args.IsVisible)
					{
						if (_window.ShowInTaskbar)
						{
							Log.InfoFormat("Browser {0} Show window by browser request", Id);
							_window.Show();
						}
					}
					else
					{
						Log.InfoFormat("Browser {0} Hide window by browser request", Id);
						_window.Hide();
					}
				}
				catch (Exception e)
				{
					Log.ErrorFormat("Browser {0} Cannot show IE window", e, Id);
				}
			});
		}

		/// <summary>
		/// These four handlers take a geometry request from the page in device pixels, convert it
		/// with ToDpi and apply it to the window on the owning Dispatcher.
		/// </summary>
		private void WebBrowserEvents2OnWindowSetHeight(object sender, WindowSetHeightEventArgs windowSetHeightEventArgs)
		{
			Log.DebugFormat("Browser {0} WebBrowserEvents2OnWindowSetHeight({1})", Id, windowSetHeightEventArgs.height);
			InvokeAsync(() => { _window.Height = ToDpi(windowSetHeightEventArgs.height); });
		}

		private void WebBrowserEvents2OnWindowSetWidth(object sender, WindowSetWidthEventArgs windowSetWidthEventArgs)
		{
			Log.DebugFormat("Browser {0} WebBrowserEvents2OnWindowSetWidth({1})", Id, windowSetWidthEventArgs.width);
			InvokeAsync(() => { _window.Width = ToDpi(windowSetWidthEventArgs.width); });
		}

		private void WebBrowserEvents2OnWindowSetTop(object sender, WindowSetTopEventArgs windowSetTopEventArgs)
		{
			Log.DebugFormat("Browser {0} WebBrowserEvents2OnWindowSetTop({1})", Id, windowSetTopEventArgs.top);
			InvokeAsync(() => { _window.Top = ToDpi(windowSetTopEventArgs.top); });
		}

		private void WebBrowserEvents2OnWindowSetLeft(object sender, WindowSetLeftEventArgs windowSetLeftEventArgs)
		{
			Log.DebugFormat("Browser {0} WebBrowserEvents2OnWindowSetLeft({1})", Id, windowSetLeftEventArgs.left);
			InvokeAsync(() => { _window.Left = ToDpi(windowSetLeftEventArgs.left); });
		}

		/// <summary>
		/// Transforms the point (pixel, pixel) and keeps only X, so vertical values are scaled by
		/// the horizontal factor too. With a from-device scale of 1/1.25, 300 becomes 240.
		/// </summary>
		private double ToDpi(double pixel)
		{
			return _window.GetTransformFromDeviceMatrix().Transform(new Point(pixel, pixel)).X;
		}

		/// <summary>
		/// Queues the action at Send, the highest Dispatcher priority, and returns at once without
		/// waiting for it to run.
		/// </summary>
		private void InvokeAsync(Action action)
		{
			_dispatcher.BeginInvoke(DispatcherPriority.Send, action);
		}

		/// <summary>
		/// Marking the exception handled keeps the message loop, and with it the browser thread,
		/// running after a UI exception.
		/// </summary>
		private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			Log.ErrorFormat("Browser {0} unhandled Dispatcher exception", e.Exception, Id);
			e.Handled = true;
		}

		/// <summary>
		/// about:blank navigations are ignored. Only a top-level navigation with an empty frame
		/// name counts as the main frame: it clears the pending error and records the new URL.
		/// </summary>
		private void OnBeforeNavigate(object sender, BeforeNavigate2EventArgs e)
		{
			if (e.Url == AboutBlank)
			{
				return;
			}

			Log.DebugFormat("Browser {0} OnBeforeNavigate: isTopLevel={1}, frame='{2}', url='{3}'", Id, e.IsTopLevel, e.Frame, e.Url);
			if (e.IsTopLevel && string.IsNullOrEmpty(e.Frame))
			{
				_errorDuringNavigation = WinInetErrors.OK;
				_navigatingUrl = e.Url;
				Log.InfoFormat("Browser {0} starting loading url '{1}' into the main frame", Id, _navigatingUrl);
			}
		}

		/// <summary>
		/// An error for the fake close URL still means the page allowed unloading, so the close is
		/// confirmed, the flag is cleared, the error page is cancelled and the browser closes.
		/// Other errors are kept for OnNavigateComplete, but only when they hit the main frame.
		/// </summary>
		private void OnNavigateError(object sender, NavigateErrorEventArgs e)
		{
			if (e.url.Contains(WindowClosedFakeUrl))
			{
				Log.InfoFormat("Browser {0} user confirmed closing", Id);
				_closeConfirmed = true;
				Interlocked.Exchange(ref _closingInProgress, 0);
				e.Cancel = true;
				CloseBrowser();
				return;
			}
			Log.WarnFormat("Browser {0} OnNavigateError: status={1}, isTopLevel={2}, targetFrame='{3}', url='{4}'", Id, e.statuscode, e.istoplevel, e.targetframe, e.url);
			if (e.istoplevel && string.IsNullOrEmpty(e.targetframe))
			{
				Log.WarnFormat("Browser {0} OnNavigateError in the main frame: status={1}", Id, e.statuscode);
				_errorDuringNavigation = e.statuscode;
			}
		}

		private void OnNavigateComplete(object sender, NavigateComplete2EventArgs e)
		{
			Log.DebugFormat("Browser {0} OnNavigateComplete: url='{1}', isTopLevel={2}", Id, e.url, e.istoplevel);

			if (e.url == AboutBlank)
			{
				// About Blank can behave as error. We don't need to print error, because there is no html content
				return;
			}

			if (e.url.Contains(WindowClosedFakeUrl))
			{
				Log.InfoFormat("Browser {0} user confirmed closing", Id);
				_closeConfirmed = true;
				Interlocked.Exchange(ref _closingInProgress, 0);
				CloseBrowser();
				return;
			}

			// Installed after every completed navigation other than about:blank, frames included.
			// It sends script errors to window.external.reportError, and returning true stops the
			// browser's own script-error dialog.
			ExecuteJavaScriptSafe("DisableScriptError", @"
            function noError(errorMsg, url, lineNumber)
            {
                window.external.reportError(errorMsg, url, lineNumber);
                return true;
            }

            window.onerror = noError;");

			if (e.istoplevel)
			{
				_navigatedUrl = e.url;
				// Authentication browsers complete initialization on their first top-level page.
				// They skip the error page and the beforeunload scripts, and ExecuteJavaScript
				// would skip those scripts for them anyway.
				if (_browserType == IEBrowserType.Authentication)
				{
					Log.Info($"Browser {Id} Authentication complete");
					_initialized = true;
					_initTaskCompletionSource.TrySetResult(null);
					return;
				}

				// The stored error is consumed here. When the control has left the page with no
				// text, a small HTML-encoded heading with the error name and the URL is loaded in
				// its place.
				if (_errorDuringNavigation != WinInetErrors.OK)
				{
					var error = _errorDuringNavigation;
					_errorDuringNavigation = WinInetErrors.OK;
					Log.WarnFormat("Browser {0} OnNavigateComplete: an error {1} occurred while loading url {2}", Id, error, _navigatedUrl);

					// For pages not loaded because of IE considered them broken (because 'Not found' html response returned),
					// IE doesn't place error description to the main html frame.
					if (string.IsNullOrWhiteSpace(_browserControl.GetText(true)))
					{
						Log.InfoFormat("Browser {0} OnNavigateComplete: an error {1} occurred while loading. Loading the text with error description to the main frame.", Id, error);
						var errorDesctiption = string.Format("<h2>{0}</h2><p>Failed to load url {1}</p>", WebUtility.HtmlEncode(error.ToString()), WebUtility.HtmlEncode(_navigatedUrl));
						_browserControl.LoadHtmlIntoBrowser(errorDesctiption);
					}
				}

				// Calls on later navigations are no-ops, because the task has already completed.
				_initialized = true;
				_initTaskCompletionSource.TrySetResult(null);

				if (_disableOnBeforeUnloadDialogs)
				{
					// Diverts beforeunload listeners added through addEventListener or attachEvent
					// into window.attachedOnBeforeUnloadListeners instead of registering them.
					// They then run only through TryClose's wrapper or InvokeOnBeforeClose.
					// onListenerAdded first removes an earlier copy, so each function is stored
					// once. The opening guard makes the script return early once that list exists.
					ExecuteJavaScriptSafe("HookOnBeforeUnloadListeners", @"
            (function () {
                if (window.attachedOnBeforeUnloadListeners) {
                    return;
                }
                var realAddEventListener = window.addEventListener;
                var realRemoveEventListener = window.removeEventListener;
                var realAttachEvent = window.attachEvent;
                var realDetachEvent = window.detachEvent;
                function onListenerAdded(fun) {
                    onListenerRemoved(fun);
                    if (!window.attachedOnBeforeUnloadListeners) {
                        window.attachedOnBeforeUnloadListeners = [ ];
                    }
                    window.attachedOnBeforeUnloadListeners.push(fun);
                }
                function onListenerRemoved(fun) {
                    if (window.attachedOnBeforeUnloadListeners)
                    {
                        for(var i in window.attachedOnBeforeUnloadListeners) {
                            if(window.attachedOnBeforeUnloadListeners[i] == fun) {
                                window.attachedOnBeforeUnloadListeners.splice(i,1);
                                break;
                            }
                        }
                    }
                }
                if (realAddEventListener) {
                    window.addEventListener = function (evt, fun, flag) {
                        if (evt == 'beforeunload') {
                            onListenerAdded(fun);
                        } else {
                            realAddEventListener(evt, fun, flag);
                        }
                    }
                    window.removeEventListener = function (evt, fun, flag) {
                        if (evt == 'beforeunload') {
                            onListenerRemoved(fun);
                        } else {
                            realRemoveEventListener(evt, fun, flag);
                        }
                    }
                }
                if (realAttachEvent) {
                    window.attachEvent = function (evt, fun) {
                        if (evt == 'onbeforeunload') {
                            onListenerAdded(fun);
                        } else {
                            realAttachEvent(evt, fun);
                        }
                    }
                    window.detachEvent = function (evt, fun) {
                        if (evt == 'onbeforeunload') {
                            onListenerRemoved(fun);
                        } else {
                            realDetachEvent(evt, fun);
                        }
                    }
                    if (typeof onBeforeUnload !== 'undefined') {
                        realAttachEvent('beforeunload', onBeforeUnload);
                    }
                }
            })();");
				}

				// Must run after the hook script. With suppression enabled, this listener also
				// lands in the diverted list. Its 1 ms timer fires only after any confirmation
				// dialog closes, which is how OnBeforeUnloadCompleted knows the dialog is gone.
				ExecuteJavaScriptSafe("SubscribeToOnBeforeUnload", @"
            (function() {
                var onBeforeUnload = function()
                {
                    // If the current page shows confirmation dialog, then the function passed to timer will be executed only after dialog is closed.
                    setTimeout(window.external.onBeforeUnloadCompleted, 1);
                }
                if (window.addEventListener)
                {
                    window.addEventListener('beforeunload', onBeforeUnload);
                }
                else if (window.attachEvent)
                {
                    window.attachEvent('onbeforeunload', onBeforeUnload);
                }
            })();
            ");
			}
		}

		/// <summary>
		/// Popups own their lifetime and dispose themselves. Other types hand the close decision to
		/// the adaptor by Id.
		/// </summary>
		private void CloseBrowser()
		{
			if (_browserType == IEBrowserType.Popup)
			{
				Dispose();
			}
			else
			{
				_callbackAdaptor.Close(Id);
			}
		}

		/// <summary>
		/// Credentials for basic authentication come from the default proxy's credentials first,
		/// then from the default credentials when no user name was found. An unparsable URL is
		/// looked up as null. For example, domain CORP and user bob give "CORP\bob". The request is
		/// marked handled only when a user name was found.
		/// </summary>
		private void OnAuthenticate(object sender, AuthenticateEventArgs e)
		{
			Log.DebugFormat("Browser {0} OnAuthenticate", Id);
			try
			{
				Uri destinationUri;
				if (!Uri.TryCreate(_navigatingUrl, UriKind.Absolute, out destinationUri))
				{
					Log.DebugFormat("Browser {0} OnAuthenticate: cannot parse uri '{1}'. Using null instead", Id, _navigatingUrl);
					destinationUri = null;
				}

				Log.DebugFormat("Browser {0} OnAuthenticate: looking for network credential for uri '{1}'", Id, _navigatingUrl);

				NetworkCredential credential = null;
				if (WebRequest.DefaultWebProxy != null && WebRequest.DefaultWebProxy.Credentials != null)
				{
					credential = WebRequest.DefaultWebProxy.Credentials.GetCredential(destinationUri, "basic");
				}
				if (string.IsNullOrEmpty(credential?.UserName))
				{
					credential = CredentialCache.DefaultCredentials.GetCredential(destinationUri, "basic");
				}

				if (!string.IsNullOrEmpty(credential?.UserName))
				{
					var username = credential.UserName;
					if (!string.IsNullOrEmpty(credential.Domain))
					{
						username = credential.Domain + @"\" + username;
					}
					e.username = username;
					e.password = credential.Password;
					e.handled = true;

					// The password is logged only as "*" or as empty.
					Log.DebugFormat("Browser {0} OnAuthenticate: found network credential. UserName: {1}, Password: {2}", Id, username, (string.IsNullOrEmpty(credential.Password) ? string.Empty : @"*"));
				}
				else
				{
					Log.WarnFormat("Browser {0} OnAuthenticate: unable to find network credential for url '{1}'", Id, _navigatingUrl);
				}
			}
			catch (Exception ex)
			{
				Log.ErrorFormat("Browser {0} OnAuthenticate: exception occurred", ex, Id);
			}
		}

		/// <summary>
		/// Logs and swallows anything ExecuteJavaScript throws, so a failed injection never breaks
		/// an event handler.
		/// </summary>
		private void ExecuteJavaScriptSafe(string scriptName, string javaScript)
		{
			try
			{
				ExecuteJavaScript(scriptName, javaScript);
			}
			catch (Exception e)
			{
				Log.ErrorFormat("Browser {0} Exception while executing '{1}' script", e, Id, scriptName);
			}
		}

		/// <summary>
		/// Runs the script synchronously on the owning Dispatcher; Invoke blocks the caller until
		/// it is done. Errors from the control are logged and swallowed inside, so only a failure
		/// of the Invoke itself reaches the caller. Authentication browsers run no scripts.
		/// </summary>
		public void ExecuteJavaScript(string scriptName, string javaScript)
		{
			if (_browserType == IEBrowserType.Authentication)
			{
				Log.Debug($"Browser {Id} - skip script on authentication browser");
				return;
			}
			_dispatcher.Invoke(() =>
			{
				try
				{
					_browserControl.ExecuteJavaScript(scriptName, javaScript, 3);
				}
				catch (Exception e)
				{
					Log.ErrorFormat("Browser {0} Exception while handling executing javascript", e, Id);
					return;
				}
			});
		}

		/// <summary>
		/// Popups resize their own window asynchronously, adding the resize frame and caption, so
		/// that the requested size becomes the content size. For example, 800x600 at scale 1, with
		/// a 4 px frame and a 23 px caption, gives 808x631. Other types convert the size and
		/// forward it to the adaptor.
		/// </summary>
		public void Resize(int width, int height)
		{
			Log.InfoFormat("Browser {0} Resizing window to size {1}x{2}", Id, width, height);

			if (_browserType == IEBrowserType.Popup)
			{
				// TSKB-55396 Window size adjustment executed asynchronously to avoid WPF layout exception
				_dispatcher.BeginInvoke(new Action(() =>
				{
					try
					{
						var transformFromDevice = _window.GetTransformFromDeviceMatrix();
						var root = transformFromDevice.Transform(new Point(width, height));

						var resizeBorderHeight = SystemParameters.ResizeFrameHorizontalBorderHeight;
						var resizeBorderWidth = SystemParameters.ResizeFrameVerticalBorderWidth;
						var captionHeight = SystemParameters.CaptionHeight;
						_window.Width = root.X + 2 * resizeBorderWidth;
						_window.Height = root.Y + captionHeight + 2 * resizeBorderHeight;
					}
					catch (Exception e)
					{
						Log.ErrorFormat("Browser {0} exception while resizing the popup window", e, Id);
					}
				}));
			}
			else
			{
				_dispatcher
					.BeginInvoke(new Action(() => DpiAwaredResize(width, height)));
			}
		}

		/// <summary>
		/// Converts device pixels to units and truncates them. At a from-device scale of 1/1.5,
		/// 1000x700 becomes 666x466.
		/// </summary>
		private void DpiAwaredResize(int width, int height)
		{
			var transformFromDevice = _window.GetTransformFromDeviceMatrix();
			var root = transformFromDevice.Transform(new Point(width, height));
			_callbackAdaptor.Resize(Id, (int)root.X, (int)root.Y);
		}

		public void BringToFront()
		{
			Log.InfoFormat("Browser {0} bringing window to front", Id);
			ApplyWindowAction(
				NativeWindowUtil.ActivateWindow,
				id => _callbackAdaptor.ApplyWindowAction(id, WebBrowserWindowAction.Activate));
		}

		/// <summary>
		/// Popups apply the native action to their own window handle on the owning Dispatcher, and
		/// skip it when no handle exists yet. Other types pass their Id to the adaptor callback.
		/// </summary>
		private void ApplyWindowAction(Action<IntPtr> nativeAction, Action<int> callbackAction)
		{
			if (_browserType == IEBrowserType.Popup)
			{
				_dispatcher.BeginInvoke(new Action(() =>
				{
					try
					{
						var hwnd = new WindowInteropHelper(_window).Handle;
						if (hwnd == IntPtr.Zero)
						{
							return;
						}
						nativeAction(hwnd);
					}
					catch (Exception e)
					{
						Log.ErrorFormat("Browser {0} exception while applying window action", e, Id);
					}
				}));
			}
			else
			{
				callbackAction(Id);
			}
		}

		public void Minimize()
		{
			Log.InfoFormat("Browser {0} Minimize window", Id);
			ApplyWindowAction(
				NativeWindowUtil.Minimize,
				id => _callbackAdaptor.ApplyWindowAction(id, WebBrowserWindowAction.Minimize));
		}

		public void Maximize()
		{
			Log.InfoFormat("Browser {0} Maximize window", Id);
			ApplyWindowAction(
				NativeWindowUtil.Maximize,
				id => _callbackAdaptor.ApplyWindowAction(id, WebBrowserWindowAction.Maximize));
		}

		/// <summary>
		/// The popup is created and initialized on the thread pool, while this handler blocks on
		/// Result until Initialize returns. The child's control object is then put into the event
		/// args so the new window opens inside the popup. Popups never suppress beforeunload
		/// dialogs, and failures are only logged.
		/// </summary>
		private void WebBrowser2OnNewWindow3(object sender, NewWindow3EventArgs newWindow3EventArgs)
		{
			var url = newWindow3EventArgs.url;
			Log.InfoFormat("Browser {0} OnNewWindow: url='{1}', context='{2}'", Id, url, newWindow3EventArgs.urlcontext);

			try
			{
				var popupId = Interlocked.Increment(ref _popUpCounter);
				var browserId = -popupId;

				IEBrowser popup = TaskHelper.ScheduleOnThreadPool(async () =>
				{
					var popUp = new IEBrowser(browserId, _callbackAdaptor, _timedTaskFactory, _webBrowserEventsListenerFactory, IEBrowserType.Popup, false);
					AddChild(popUp);
					await popUp.Initialize();
					return popUp;
				}).Result;

				newWindow3EventArgs.browser = popup._browserControl.WebBrowserObject;

				Log.InfoFormat("Browser {0} Popup {1} opened", Id, popup.Id);
			}
			catch (Exception e)
			{
				Log.ErrorFormat("Browser {0} Cannot run popup for IE", e, Id);
			}
		}

		/// <summary>
		/// Subscribing RemoveChild means a popup that disposes itself also removes itself from this
		/// parent.
		/// </summary>
		private void AddChild(IEBrowser popupBrowser)
		{
			_childBrowsers.Add(popupBrowser);
			popupBrowser.OnClosed += RemoveChild;
		}

		private void RemoveChild(IEBrowser popupBrowser)
		{
			popupBrowser.OnClosed -= RemoveChild;
			_childBrowsers.Remove(popupBrowser);
		}

		/// <summary>
		/// Runs after each document other than about:blank. It defines a global sendNSCommand that
		/// forwards only 'resizeTo' to window.external.callResizeTo, then calls the page's
		/// tbPostponedCommands if the page defined one.
		/// </summary>
		private void OnDocumentComplete(object sender, DocumentCompleteEventArgs documentCompleteEventArgs)
		{
			Log.DebugFormat("Browser {0} OnDocumentComplete url={1}", Id, documentCompleteEventArgs.url);
			if (documentCompleteEventArgs.url == AboutBlank)
			{
				return;
			}

			try
			{
				ExecuteJavaScript("CreateSendNsCommandFunction",
					@"
            function sendNSCommand(commandName, width, height)
            {
                if(commandName !== 'resizeTo') return;
                window.external.callResizeTo(width, height);
            }
        ");

				ExecuteJavaScript("ExecuteTbPostponedCommands",
					@"
            try
            {
                if (typeof tbPostponedCommands === ""function"") {
                    tbPostponedCommands();
                }
            }
            catch(e)
            {
                window.external.reportError(e.message, document.url, -1)
            }

        "
				);
			}
			catch (Exception e)
			{
				Log.ErrorFormat("Browser {0} exception while executing java script on document load", e, Id);
			}
		}

		/// <summary>
		/// Runs on the owning Dispatcher. Popups show the title on their own window, other types
		/// send it to the adaptor, and about:blank titles are ignored.
		/// </summary>
		private void OnTitleChange(object sender, TitleChangeEventArgs e)
		{
			var title = e.title;
			if (title == AboutBlank)
			{
				return;
			}
			_dispatcher.BeginInvoke(new Action(() =>
			{
				try
				{
					Log.InfoFormat("Browser {0} New title '{1}'", Id, title);
					if (_browserType == IEBrowserType.Popup)
					{
						_window.Title = title;
					}
					else
					{
						_callbackAdaptor.ChangeTitle(Id, title);
					}
				}
				catch (Exception ex)
				{
					Log.ErrorFormat("Browser {0} exception while changing title", ex, Id);
				}
			}));
		}

		/// <summary>
		/// Runs the page's onbeforeunload handler and any diverted listeners without unloading the
		/// page, and combines their results: the last truthy listener result wins. The page reports
		/// the result through setOnBeforeUnloadResult under a fresh GUID, and the returned task is
		/// the dictionary entry for that GUID. Authentication browsers get a completed null result.
		/// </summary>
		public Task<string> InvokeOnBeforeClose()
		{
			if (_browserType == IEBrowserType.Authentication)
			{
				Log.Debug($"Browser {Id} - skip script on authentication browser");
				return Task.FromResult<string>(null);
			}
			string onBeforeUnloadResultId = Guid.NewGuid().ToString();
			string jsCode = @"
            (function () {
                try
                {
                    var result = undefined;
                    var curOnBeforeUnload = window.onbeforeunload;
                    if (curOnBeforeUnload) {
                        result = curOnBeforeUnload();
                    }
                    if (window.attachedOnBeforeUnloadListeners) {
                        for (var i=0; i<window.attachedOnBeforeUnloadListeners.length; i++) {
                            result = window.attachedOnBeforeUnloadListeners[i]() || result;
                        }
                    }
                    window.external.setOnBeforeUnloadResult(onBeforeUnloadResultId, result);
                }
                catch(e)
                {
                    window.external.reportError(e.message, document.url, -1);
                }
            })();";
			// The placeholder identifier is replaced by the GUID in double quotes, so the script
			// passes it to setOnBeforeUnloadResult as a string literal.
			jsCode = jsCode.Replace("onBeforeUnloadResultId", "\"" + onBeforeUnloadResultId + "\"");
			try
			{
				ExecuteJavaScript("InvokeOnBeforeUnload", jsCode);
			}
			catch (Exception e)
			{
				Log.Warn("Failed to execute script in InvokeOnBeforeClose method", e);
				return null;
			}
			return _onBeforeUnloadResults.GetValue(onBeforeUnloadResultId);
		}

		/// <summary>
		/// Stores the page's result under the id that InvokeOnBeforeClose is waiting on.
		/// </summary>
		public void SetOnBeforeUnloadResult(string onBeforeUnloadResultId, string onBeforeUnloadResult)
		{
			_onBeforeUnloadResults.SetValue(onBeforeUnloadResultId, onBeforeUnloadResult);
		}
	}
}
