/*
 * Puts the WPF application surface behind an interface: shutdown and session-ending events,
 * running and shutdown-started flags, the main window and window list, the dispatcher, resources
 * with lookup, and a thread-access check.
 */
namespace GarlaTro.UI.Contracts.Application
{
  using System;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Threading;

  public interface IApplicationProxy
  {
    event EventHandler<CancelEventArgs> SessionEnding;
    event EventHandler ShutdownRequested;

    bool IsRunning { get; }
    bool HasShutdownStarted { get; }
    Window MainWindow { get; set; }
    WindowCollection Windows { get; }
    Dispatcher Dispatcher { get; }
    ResourceDictionary Resources { get; }

    void Shutdown();
    void VerifyAccess();
    object FindResource(object resourceKey);
    object TryFindResource(object resourceKey);
  }
}
