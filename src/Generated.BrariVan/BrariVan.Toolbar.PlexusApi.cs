#pragma warning disable 0612, 1591
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan {

  #region Enums
  /// <summary>
  /// An unset event field decodes as Launched, so receivers cannot tell a missing value from a real
  /// launch notice.
  /// </summary>
  public enum AppStatusChangedEvent {
    [pbr::OriginalName("Launched")] Launched = 0,
    [pbr::OriginalName("Closed")] Closed = 1,
  }

  /// <summary>
  /// Zero means only pushing local updates; fetching apps from the server has to be asked for
  /// explicitly with value 1.
  /// </summary>
  public enum SyncAppsMode {
    [pbr::OriginalName("SendLocalUpdatesToServer")] SendLocalUpdatesToServer = 0,
    [pbr::OriginalName("SendLocalUpdatesAndGetAppsFromServer")] SendLocalUpdatesAndGetAppsFromServer = 1,
  }

  /// <summary>
  /// Two enums share this name: this one in Generated.BrariVan starts at Default = 0, while
  /// Generated.Interop.AppLaunchMode has no default and uses 0 for SingleInstance, so casting
  /// between them by number shifts the meaning.
  /// </summary>
  public enum AppLaunchMode {
    /// <summary>
    /// Zero is what a message carries when the field is never set, so a sender that omits the
    /// launch mode is read as Default.
    /// </summary>
    [pbr::OriginalName("DEFAULT")] Default = 0,
    [pbr::OriginalName("SINGLE_INSTANCE")] SingleInstance = 1,
    [pbr::OriginalName("MULTI_INSTANCE")] MultiInstance = 2,
  }

  /// <summary>
  /// None is zero, so the inner layout is left out unless the caller sets Content or HashCode.
  /// </summary>
  public enum IncludeInnerLayoutType {
    [pbr::OriginalName("None")] None = 0,
    [pbr::OriginalName("Content")] Content = 1,
    [pbr::OriginalName("HashCode")] HashCode = 2,
  }

  /// <summary>
  /// An unset status reads as NotFound because it holds zero, which matches a request for a
  /// workspace that does not exist.
  /// </summary>
  public enum WorkspaceStatus {
    /// <summary>
    ///Not saved / not running, it is useful when for example we request info about non-existing workspace
    /// </summary>
    [pbr::OriginalName("NOT_FOUND")] NotFound = 0,
    /// <summary>
    ///Running of Loaded but not unloaded
    /// </summary>
    [pbr::OriginalName("IS_RUNNING")] IsRunning = 1,
    /// <summary>
    ///Was running, but was closed and not unloaded
    /// </summary>
    [pbr::OriginalName("UNLOADED")] Unloaded = 2,
  }

  public enum WindowState {
    /// <summary>
    ///Normal window state		
    /// </summary>
    [pbr::OriginalName("Normal")] Normal = 0,
    /// <summary>
    ///Minimized window state		
    /// </summary>
    [pbr::OriginalName("Minimized")] Minimized = 1,
    /// <summary>
    ///Maximized window state
    /// </summary> 
    [pbr::OriginalName("Maximized")] Maximized = 2,
  }

  public enum WindowEventType {
    /// <summary>
    ///Window was saved.		
    /// </summary>
    [pbr::OriginalName("SAVED")] Saved = 0,
    /// <summary>
    ///Window was loaded.		
    /// </summary>
    [pbr::OriginalName("OPENED")] Opened = 1,
    /// <summary>
    ///Window was closed.		
    /// </summary>
    [pbr::OriginalName("CLOSED")] Closed = 2,
    /// <summary>
    /// Favorites events carry numbers 3 and 4 after the save, open and close events; keep them at
    /// these numbers for peers built against them.
    /// </summary>
    [pbr::OriginalName("ADDED_TO_FAVORITES")] AddedToFavorites = 3,
    [pbr::OriginalName("REMOVED_FROM_FAVORITES")] RemovedFromFavorites = 4,
  }

  /// <summary>
  ///Filter to get only active/inactive windows 
  /// </summary>
  public enum WindowStateType {
    /// <summary>
    ///RunningAndSaved or Running or Saved
    /// </summary>
    [pbr::OriginalName("RunningAndSaved")] RunningAndSaved = 0,
    /// <summary>
    ///Only running and not saved
    /// </summary>
    [pbr::OriginalName("OnlyRunning")] OnlyRunning = 1,
    /// <summary>
    ///Only saved and not running
    /// </summary>
    [pbr::OriginalName("OnlySaved")] OnlySaved = 2,
    /// <summary>
    ///Running or Saved	
    /// </summary>
    [pbr::OriginalName("RunningOrSaved")] RunningOrSaved = 3,
  }

  /// <summary>
  /// An unset orientation reads as Horizontal.
  /// </summary>
  public enum Orientation {
    [pbr::OriginalName("Horizontal")] Horizontal = 0,
    [pbr::OriginalName("Vertical")] Vertical = 1,
  }
  #endregion

  /// <summary>
  /// Each property exposes one remote service proxy; disposing the client also ends its broker
  /// connection through IDisposable.
  /// </summary>
  public interface IToolbarClient : global::Plexus.Interop.IClient, global::System.IDisposable {
    ToolbarClient.IPandoraServiceProxy PandoraService { get; }
    ToolbarClient.IAppLifecycleServiceProxy AppLifecycleService { get; }
    ToolbarClient.IAppMetadataServiceProxy AppMetadataService { get; }
    ToolbarClient.IContextLinkageServiceProxy ContextLinkageService { get; }
    ToolbarClient.IAppRegistrationServiceProxy AppRegistrationService { get; }
    ToolbarClient.IAlertsDisplayServiceProxy AlertsDisplayService { get; }
    ToolbarClient.IGracefulShutdownServiceProxy GracefulShutdownService { get; }
    ToolbarClient.IAutobahnHelpServiceProxy AutobahnHelpService { get; }
  }
}

#endregion Designer generated code
#region Designer generated code
namespace Generated.BrariVan.Pandora {

  #region Enums
  /// <summary>
  /// PandoraPluginFilterMode
  /// </summary>
  public enum PandoraPluginFilterMode {
    /// <summary>
    /// None is zero, so plugins go unfiltered unless a filter mode is sent.
    /// </summary>
    [pbr::OriginalName("None")] None = 0,
    /// <summary>
    /// only for remote PluginRepositoryService (PandoraService)
    /// </summary>
    [pbr::OriginalName("FilterBySupportedContext")] FilterBySupportedContext = 1,
  }

  #endregion
}

#endregion Designer generated code
#region Designer generated code
namespace Generated.BrariVan.Alerts {

  #region Enums
  /// <summary>
  /// Update type. Send to Shell to change behavior of object.
  /// </summary>
  public enum ToastUpdateType {
    /// <summary>
    /// Waypost was shown to user.
    /// </summary>
    [pbr::OriginalName("Shown")] Shown = 0,
    /// <summary>
    /// User clicked on waypost body.
    /// </summary>
    [pbr::OriginalName("Clicked")] Clicked = 1,
    /// <summary>
    /// User clicked one of actions.
    /// </summary>
    [pbr::OriginalName("ActionClicked")] ActionClicked = 2,
    /// <summary>
    /// User closed the waypost.
    /// </summary>
    [pbr::OriginalName("ClosedByUser")] ClosedByUser = 3,
  }

  /// <summary>
  /// Priority of showing waypost
  /// </summary>
  public enum ToastPriority {
    /// <summary>
    /// Lowest priority. Waypost will be shown when there will not be active element on screen.
    /// </summary>
    [pbr::OriginalName("Low")] Low = 0,
    /// <summary>
    /// Waypost will be opened right after lowest priority.
    /// </summary>
    [pbr::OriginalName("Medium")] Medium = 1,
    /// <summary>
    /// Will be shown even if active element is present. Will be added to the front of waypost queue.
    /// </summary>
    [pbr::OriginalName("High")] High = 2,
  }

  #endregion
}

#endregion Designer generated code
#region Designer generated code
namespace Generated.Interop {

  #region Enums
  /// <summary>
  /// Application launch modes supported by Plexus.
  /// </summary>
  public enum AppLaunchMode {
    /// <summary>
    /// Only one instance of the application will be started (if it is not already started), on subsequent requests (StartApp)
    /// the same instance will be used. GUI client controls visibility of applications windows.
    /// For example, if SINGLE_INSTANCE application is minimized, there are 2 scenarios when StartApp operation invoked:
    /// a) start operation result must be a positive result (Success), but GUI client must not show any application windows.
    /// b) all application windows must be activated (shown).
    /// </summary>
    [pbr::OriginalName("SINGLE_INSTANCE")] SingleInstance = 0,
    /// <summary>
    /// Plexus will start a new instance with unique set of application parameters (stored in app.json configuration file) every time on each subsequent StartApp invocation.
    /// Work scenario with such applications are following: a) Plexus GUI client sends the same app id + same parameters and expects to receive a handle to an existing instance of a GUI;
    /// b) Plexus GUI client sends the same app id + different parameters and expects to receive a handle to new instance of a GUI;
    /// </summary>
    [pbr::OriginalName("MULTI_INSTANCE")] MultiInstance = 1,
  }

  /// <summary>
  /// Used for getting workspace contexts
  /// </summary>
  public enum ContextLoadingStatus {
    /// <summary>
    /// It means that contexts are currently loading
    /// </summary>
    [pbr::OriginalName("IN_PROGRESS")] InProgress = 0,
    /// <summary>
    /// It means that loading failed, the reason should be specified in Error field and appears to the Shell alert
    /// </summary>
    [pbr::OriginalName("FAILED")] Failed = 1,
    /// <summary>
    /// It means that contexts were loaded successfully
    /// </summary>
    [pbr::OriginalName("FINISHED")] Finished = 2,
  }

  /// <summary>
  /// Enum values are the numbers sent on the wire, so reordering or renumbering members here
  /// changes what peer applications decode; new members must take new numbers.
  /// </summary>
  public enum InvocationResult {
    [pbr::OriginalName("Succeeded")] Succeeded = 0,
    [pbr::OriginalName("Canceled")] Canceled = 1,
    [pbr::OriginalName("Failed")] Failed = 2,
  }

  /// <summary>
  /// Unknown is zero, so a message without a transport field cannot be confused with a chosen pipe
  /// or socket transport.
  /// </summary>
  public enum TransportType {
    [pbr::OriginalName("Unknown")] Unknown = 0,
    /// <summary>
    /// Named pipe by default.
    /// </summary>
    [pbr::OriginalName("Pipe")] Pipe = 1,
    /// <summary>
    /// Ws and Wss are separate values for plain and TLS web sockets, so a peer must match the exact
    /// one the server listens on.
    /// </summary>
    [pbr::OriginalName("Ws")] Ws = 2,
    [pbr::OriginalName("Wss")] Wss = 3,
  }
  #endregion
}

#endregion Designer generated code
