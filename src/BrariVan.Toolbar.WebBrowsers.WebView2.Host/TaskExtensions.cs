using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
  /// <summary>
  /// Asynchronous task helpers.
  /// </summary>
  internal static class TaskExtensions
  {
    /// <summary>
    /// Run the task but no longer than the specified timeout.
    /// </summary>
    public static async Task<bool> TimeoutAfter(
      this Task task, TimeSpan timeout)
    {
      // The delay task is never cancelled, so a timed-out call leaves the original task still
      // running and unobserved.
      if (await Task.WhenAny(task, Task.Delay(timeout)) == task)
      {
        // Awaiting the finished task rethrows its exception; WhenAny alone would swallow a fault.
        await task;
        return true;
      }
      return false;
    }
  }
}
